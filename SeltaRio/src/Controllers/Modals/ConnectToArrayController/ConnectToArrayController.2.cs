/*
 * Loading-modal controller for array connections. The constructor creates the service around this
 * controller, then a GenericLoadingModal, then binds the modal to the service's view model; the
 * service must exist first. Cancel forwards to the service.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Helper;
using SeltaRio.Services.Modals.ConnectToArrayServices;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToArrayController
{
    [ExcludeFromCodeCoverage]
    public class ConnectToArrayController : ConnectionControllerBase<GenericLoadingModal, ConnectToArrayService>
    {
        public ConnectToArrayController() : base()
        {
            _service = new ConnectToArrayService(this);
            _modal = new GenericLoadingModal();
            _modal.DataContext = _service.GetViewModel();
        }

        public void Cancel()
        {
            _service.Cancel();
        }
    }
}
