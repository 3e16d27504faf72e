/*
 * Status, error and retry members of IConnectionControllerModal, without the members that open,
 * show, close or hide the modal.
 */
using DotNetPLog;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionServiceModal
    {
        void UpdateConnectionStatus(Target target, ConnectionStatusType status);
        void UpdateConnectionStatus(Target target, string display, int progress);
        void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType);
        void SetConnectionError(Target target, string title, string body);
        void RetryConnection();
    }
}
