/*
 * Repeats the status-update, error and retry members of IConnectionControllerModal without its
 * open, show, close and hide calls, so an implementer does not have to manage any window.
 */
using DotNetPLog;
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
