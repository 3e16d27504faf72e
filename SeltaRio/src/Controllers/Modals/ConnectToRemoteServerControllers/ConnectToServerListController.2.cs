/*
 * Loading-modal controller for connecting to a list of servers. The constructor builds the service
 * around this controller, creates a GenericLoadingModal and binds it to the service's view model;
 * the service must exist before the binding. Every status-update and connection-error override
 * hands the call straight to the service, and Cancel does the same, so the service both tracks
 * progress and supplies what the modal displays.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToRemoteServerModals;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Helper;
using SeltaRio.Services.Modals.ConnectToRemoteServerServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers
{
    [ExcludeFromCodeCoverage]
    public class ConnectToServerListController : ConnectionControllerBase<GenericLoadingModal, ConnectToServerListService>
    {
        public ConnectToServerListController() : base()
        {
            _service = new ConnectToServerListService(this);
            _modal = new GenericLoadingModal();
            _modal.DataContext = (_service.GetViewModel());
        }

        public override void UpdateConnectionStatus(Target target, Utility.Enums.ConnectionStatusType status) =>
            _service.UpdateConnectionStatus(target, status);

        public override void UpdateConnectionStatus(Target target, string display, int progress) =>
            _service.UpdateConnectionStatus(target, display, progress);

        public override void UpdateConnectionStatus(string targetDisplayName, Utility.Enums.ConnectionStatusType connectionStatusType)
        {
            _service.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public override void SetConnectionError(Target target, string title, string body) =>
            _service.SetConnectionError(target, title, body);

        public void Cancel()
        {
            _service.Cancel();
        }
    }
}
