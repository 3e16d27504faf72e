/*
 * Builds a loading modal and its service, gives the service a reference back to this controller,
 * and binds the modal to the view model the service returns.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Services.Modals;

namespace SeltaRio.Controllers.Modals
{
    [ExcludeFromCodeCoverage]
    public class GenericLoadingController : ConnectionControllerBase<GenericLoadingModal, GenericLoadingService>
    {
        public GenericLoadingController()
        {
            // The service is created first because the modal's DataContext is taken from it two
            // lines later.
            _service = new GenericLoadingService(this);
            _modal = new GenericLoadingModal();
            _modal.DataContext = _service.GetViewModel();
        }
    }
}
