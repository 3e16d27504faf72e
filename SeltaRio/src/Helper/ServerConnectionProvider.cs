/*
 * Shows connection events on a connection dialog. The dialog is opened on the first start, and
 * every later event becomes a status, error or progress update on it.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Helper
{
    public sealed class ServerConnectionProvider : ConnectionProviderBase
    {
        #region members
        private IConnectionControllerModal _currentConnection;
        /// <summary>
        /// Prevents the dialog from being opened twice when several targets start on the same
        /// provider.
        /// </summary>
        private bool _isOpened;
        #endregion
        #region constructors
        public ServerConnectionProvider(IConnectionControllerModal currentConnection)
        {
            _currentConnection = currentConnection;
        }
        #endregion

        public override void ConnectionToTargetStarted(Target target)
        {
            // The dialog opens before the first status update so that the update has a place to
            // appear. Later starts only add an IN_PROGRESS status.
            if (!_isOpened)
            {
                _currentConnection.OpenModal();
                _isOpened = true;
            }

            _currentConnection.UpdateConnectionStatus(target, ConnectionStatusType.IN_PROGRESS);
        }

        public override void ConnectionToTargetCancelled(Target target)
        {
            _currentConnection.UpdateConnectionStatus(target, ConnectionStatusType.CANCELLED);
        }

        public override void ConnectionToTargetCancelled(string targetDisplayName)
        {
            // Covers cancellation when only a display name is known, using the dialog's string
            // overload.
            _currentConnection.UpdateConnectionStatus(targetDisplayName, ConnectionStatusType.CANCELLED);
        }

        public override void ConnectionToTargetComplete(Target target)
        {
            _currentConnection.UpdateConnectionStatus(target, ConnectionStatusType.SUCCESS);
        }

        public override void ConnectionToTargetFailed(Target target)
        {
            _currentConnection.UpdateConnectionStatus(target, ConnectionStatusType.FAILED);
        }

        public override void SetTargetCommunicationError(Target target, string title, string body)
        {
            _currentConnection.SetConnectionError(target, title, body);
        }

        public override void UpdateTargetConnectionProgress(Target target, string display, int progressPercent)
        {
            // Progress goes through the dialog's text-and-percent overload rather than as a status
            // type.
            _currentConnection.UpdateConnectionStatus(target, display, progressPercent);
        }
    }
}
