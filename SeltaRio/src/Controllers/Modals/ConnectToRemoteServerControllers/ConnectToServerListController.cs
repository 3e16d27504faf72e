/*
 * Shows a generic loading modal while connecting to a list of servers, and relays every connection
 * update to its service, which owns the displayed state. The three UpdateConnectionStatus
 * overloads cover a status change for a Target, a display text with a progress value, and a status
 * keyed only by display name when no Target object is at hand. SetConnectionError routes a
 * per-target error title and body the same way.
 */
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Services.Modals.ConnectToRemoteServerServices;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers
{
    [ExcludeFromCodeCoverage]
    public class ConnectToServerListController :
        ConnectionControllerBase<GenericLoadingModal, ConnectToServerListService>
    {
        #region Constructors

        public ConnectToServerListController()
        {
            _service = new ConnectToServerListService(this);
            _modal = new GenericLoadingModal
            {
                DataContext = _service.GetViewModel()
            };
        }
        #endregion Constructors

        #region Methods
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            _service.UpdateConnectionStatus(target, status);
        }

        /// <summary>
        /// The display text and progress value are forwarded unchanged; no range check is made
        /// here.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, string display, int progress)
        {
            _service.UpdateConnectionStatus(target, display, progress);
        }

        public override void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            _service.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public override void SetConnectionError(Target target, string title, string body)
        {
            _service.SetConnectionError(target, title, body);
        }

        /// <summary>
        /// Updates the controls with the cancel graphic.
        /// </summary>
        public void Cancel()
        {
            _service.Cancel();
        }
        #endregion Methods
    }
}
