/*
 * Shows a dialog for picking a date range, seeded with a start time and a duration. After the
 * dialog closes, callers read the cancel state and the edited view model through the controller.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.DateRangeSelection;
using SeltaRio.Models.DataModels.Unity;
using SeltaRio.Services.Modals.DateRangeService;
using System;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.DateRangeSelection
{
    [ExcludeFromCodeCoverage]
    public class DateRangeController : BaseModalController<DateRangeModal, DateRangeService>
    {
        public DateRangeController(DateTime begin, TimeSpan duration) : base()
        {
            _service = new DateRangeService(this);
            _modal = new DateRangeModal();

            _modal.DataContext = _service.GetViewModel(begin, duration);
        }

        /// <summary>
        /// The answer comes from the service rather than from the view model.
        /// </summary>
        public bool IsCancelled() => _service.IsCancelled();

        public DateRangeResponseModel GetDateRangeResponseModel()
        {
            return new DateRangeResponseModel
            {
                DateRangeViewModel = _modal.DataContext as Models.ViewModels.Modals.DateRangeSelection.DateRangeViewModel,
                IsCancelled = _service.IsCancelled()
            };
        }
    }
}
