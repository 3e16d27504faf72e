/*
 * Chain step that owns a child modal controller and implements IConnection. The connection
 * callbacks are left abstract for subclasses, while the status and error methods forward unchanged
 * to _child, which must be a modal controller and a connection controller at once.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Base
{
    public abstract class LinkedListModalParentBase<TPanel, TService, TChild> : LinkedListBaseController<TPanel, TService>, IConnection
        where TPanel : WizardPanelControl, new()
        where TService : BaseModalService
        where TChild : IModalController, IConnectionController
    {
        /// <summary>
        /// Never assigned here; a subclass must set it before any forwarding method runs, or those
        /// calls have no child to reach.
        /// </summary>
        protected TChild _child;

        public LinkedListModalParentBase(TPanel panel) : base(panel) { }

        public abstract void StartConnection(string address);

        public abstract void ConnectionToTargetStarted(Target target);
        public abstract void ConnectionToTargetCancelled(Target target);
        public abstract void ConnectionToTargetCancelled(string targetDisplayName);

        public abstract void ConnectionToTargetComplete(Target target);

        public abstract void ConnectionToTargetFailed(Target target);

        public abstract void SetTargetCommunicationError(Target target, string title, string body);

        public abstract void UpdateTargetConnectionProgress(Target target, string display, int progressPercent);

        /// <summary>
        /// Virtual, so a subclass can handle status updates itself instead of passing them to the
        /// child; the other overloads and SetConnectionError work the same way.
        /// </summary>
        public virtual void UpdateConnectionStatus(Target target, ConnectionStatusType status)
            => _child.UpdateConnectionStatus(target, status);

        public virtual void UpdateConnectionStatus(Target target, string display, int progress)
            => _child.UpdateConnectionStatus(target, display, progress);

        public virtual void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
            => _child.UpdateConnectionStatus(targetDisplayName, connectionStatusType);

        public virtual void SetConnectionError(Target target, string title, string body)
            => _child.SetConnectionError(target, title, body);
    }
}
