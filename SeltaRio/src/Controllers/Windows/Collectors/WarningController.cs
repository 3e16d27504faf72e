/*
 * Controls a warning step that is entered only when the target manager's last error is
 * PLOG_TARGET_ERROR_UNSUPPORTED_ALORITHMS. From this step a connection can be retried through a
 * ConnectToArrayController modal. ConnectToTarget replaces the modal instance, while OpenModal
 * only opens the current one, so a fresh window needs ConnectToTarget first. A successful
 * connection reported to this step moves the wizard on.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Modals.ConnectToArrayController;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Windows.Collectors.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Helper;
using SeltaRio.Controllers.Windows.Collectors;
using DotNetPLog;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class WarningController : LinkedListBaseController<_WarningControl, WarningService>, IConnectionControllerModal
    {
        /// <summary>
        /// Created with the controller so the modal methods have an instance to act on before
        /// ConnectToTarget replaces it.
        /// </summary>
        private ConnectToArrayController connectionModal = new ConnectToArrayController();

        public WarningController(CollectionType type) : base(new _WarningControl())
        {
            _service = new WarningService(this);
            _panel.DataContext = _service.GetViewModel(type);
        }

        public override bool CanBeActive()
        {
            // Reading the error also clears it, so a second call returns false until a new
            // unsupported-algorithms error is recorded; any other error code makes the step
            // inactive and is cleared as well.
            var canBeActive = TargetManager.Instance.CurrentError == ErrorCodes.PLOG_TARGET_ERROR_UNSUPPORTED_ALORITHMS;
            TargetManager.Instance.CurrentError = ErrorCodes.None; // reset to default
            return canBeActive; 
        }

        public void ConnectToTarget()
        {
            // Only creates the modal; OpenModal must be called afterwards to show it.
            connectionModal = new ConnectToArrayController();
        }

        public void OpenModal()
        {
            connectionModal.OpenModal();
        }

        public void ShowDialogModal()
        {
            connectionModal.ShowDialogModal();
        }

        public void CloseModal()
        {
            connectionModal.CloseModal();
        }

        public void HideModal()
        {
            connectionModal.HideModal();
        }

        public void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            // The modal is updated before advancing, and only SUCCESS moves to the next step.
            connectionModal.UpdateConnectionStatus(target, status);
            if (status == ConnectionStatusType.SUCCESS)
            {
                base.GoNext();
            }
        }

        public void UpdateConnectionStatus(Target target, string display, int progress)
        {
            connectionModal.UpdateConnectionStatus(target, display, progress);
        }

        public void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            connectionModal.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public void SetConnectionError(Target target, string title, string body)
        {
            connectionModal.SetConnectionError(target, title, body);
        }

        public void RetryConnection()
        {

        }
    }
}
