/*
 * Holds the outcome of a date range selection: the chosen range and a cancellation flag.
 */
using SeltaRio.Models.ViewModels.Modals.DateRangeSelection;

namespace SeltaRio.Models.DataModels.Unity
{
    public class DateRangeResponseModel
    {
        public DateRangeViewModel DateRangeViewModel { get; set; }
        public bool IsCancelled { get; set; }
    }
}
