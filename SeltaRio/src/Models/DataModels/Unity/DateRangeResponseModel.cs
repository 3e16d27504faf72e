/*
 * Reply from a date range dialog: the chosen range view model and whether it was cancelled.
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
