/*
 * Controller contract for a connection modal: status updates by target or display name, errors,
 * retry, and opening, showing as a dialog, closing or hiding the modal.
 */
using DotNetPLog;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionControllerModal
    {        
        void UpdateConnectionStatus(Target target, ConnectionStatusType status);
        void UpdateConnectionStatus(Target target, string display, int progress);
        void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType);
        void SetConnectionError(Target target, string title, string body);
        void RetryConnection();

        void OpenModal();
        void ShowDialogModal();
        void CloseModal();
        void HideModal();
    }
}
