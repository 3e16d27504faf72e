/*
 * Drives a connection modal. Status arrives either as a ConnectionStatusType or as display text
 * with a 0-100 percentage, and errors carry a title and a body. The window can be opened, shown as
 * a dialog, hidden or closed. Several other contracts in this namespace inherit it.
 */
using DotNetPLog;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionControllerModal
    {
        /// <summary>
        /// Sets target connection status
        /// </summary>
        /// <param name="target">The target we are connecting to</param>
        /// <param name="status">The new status</param>
        void UpdateConnectionStatus(Target target, ConnectionStatusType status);

        /// <summary>
        /// Update the connection status when connecting to a target
        /// </summary>
        /// <param name="target">Target we are connecting to</param>
        /// <param name="display">The message to display (ex: Connecting)</param>
        /// <param name="progress">Progress in percent (0-100)</param>
        void UpdateConnectionStatus(Target target, string display, int progress);
        /// <summary>
        /// Keyed by display name instead of Target, so a status can be set when only the name is
        /// known.
        /// </summary>
        void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType);
        /// <summary>
        /// Sets the connection error for a target
        /// </summary>
        /// <param name="target">Target in which we are connecting to</param>
        void SetConnectionError(Target target, string title, string body);

        /// <summary>
        /// Takes no target, so which connection is retried depends on the implementation's own
        /// state.
        /// </summary>
        void RetryConnection();

        void OpenModal();

        void ShowDialogModal();

        void CloseModal();

        void HideModal();
    }
}
