/*
 * Drives the date-range selection modal. The service builds a view model from a start time and a
 * duration, and the modal binds to it. After the dialog, callers read either the cancel flag or a
 * response that bundles the bound view model with that flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.DateRangeSelection;
using SeltaRio.Models.DataModels.Unity;
using SeltaRio.Models.ViewModels.Modals.DateRangeSelection;
using SeltaRio.Services.Modals.DateRangeService;

namespace SeltaRio.Controllers.Modals.DateRangeSelection
{
    [ExcludeFromCodeCoverage]
    public class DateRangeController : 
        BaseModalController<DateRangeModal, DateRangeService>
    {
        public DateRangeController(DateTime begin, TimeSpan duration)
        {
            _service = new DateRangeService(this);
            _modal = new DateRangeModal();
            _modal.DataContext = _service.GetViewModel(begin, duration);
        }

        public bool IsCancelled()
        {
            return _service.IsCancelled();
        }

        public DateRangeResponseModel GetDateRangeResponseModel()
        {
            return new DateRangeResponseModel
            {
                DateRangeViewModel = _modal.DataContext as DateRangeViewModel,
                IsCancelled = _service.IsCancelled()
            };
        }
    }
}
