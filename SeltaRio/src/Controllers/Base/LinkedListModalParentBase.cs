/*
 * Extends a panel-backed wizard step with a child modal controller that displays connection
 * progress. Lifecycle calls (started, cancelled, complete, failed) are abstract hooks for derived
 * steps. Status, progress and error updates are forwarded unchanged to the child. The forwarding
 * methods do not check _child, so the derived class must assign it before any update arrives.
 */
using DotNetPLog;

using System;
using System.Windows;

using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Base
{
    /// <summary>
    /// Linked list base controller with modal child concepts
    /// </summary>
    public abstract class LinkedListModalParentBase<TPanel, TService, TChild> :
        LinkedListBaseController<TPanel, TService>, IConnection
        where TPanel : WizardPanelControl, new()
        where TService : BaseModalService
        where TChild : IModalController, IConnectionController
    {
        /// <summary>
        /// Constrained to both modal and connection controller interfaces, so one object can be
        /// shown as a modal and also receive updates.
        /// </summary>
        protected TChild _child;
        #region Constructors
        public LinkedListModalParentBase(TPanel panel) : base(panel)
        {

        }

        #endregion Constructors

        #region Methods

        public abstract void StartConnection(String address);

        public abstract void ConnectionToTargetStarted(Target target);

        public abstract void ConnectionToTargetCancelled(Target target);

        public abstract void ConnectionToTargetCancelled(String targetDisplayName);

        public abstract void ConnectionToTargetComplete(Target target);

        public abstract void ConnectionToTargetFailed(Target target);

        /// <summary>
        /// Changes the status of the connection, ie image and button for the modal
        /// </summary>
        /// <param name="target"></param>
        /// <param name="status"></param>
        public virtual void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            _child.UpdateConnectionStatus(target, status);
        }

        public virtual void UpdateConnectionStatus(Target target, String display, Int32 progress)
        {
            // Progress is passed through as given; no clamping happens here.
            _child.UpdateConnectionStatus(target, display, progress);
        }

        public virtual void UpdateConnectionStatus(String targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            _child.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public virtual void SetConnectionError(Target target, string title, string body)
        {
            _child.SetConnectionError(target, title, body);
        }

        /// <summary>
        /// Unlike SetConnectionError, which always forwards to the child, this and the progress
        /// update are left for derived steps to implement.
        /// </summary>
        public abstract void SetTargetCommunicationError(Target target, string title, String body);

        public abstract void UpdateTargetConnectionProgress(Target target, String display, Int32 progressPercent);

        #endregion Methods

        #region Properties

        #endregion Properties
    }
}
