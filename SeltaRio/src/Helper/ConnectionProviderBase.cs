/*
 * Base class for connection-event receivers; each concrete provider decides how an event is shown.
 * TargetCount starts at one and drops by one for each completed target, so a subclass that sets it
 * can tell when every target is done.
 */
using SeltaRio.Controllers.Modals.Interfaces;
using DotNetPLog;

namespace SeltaRio.Helper
{
    public abstract class ConnectionProviderBase : IConnectionProvider
    {
        #region props
        protected int TargetCount = 1;
        #endregion
        #region constructors
        protected ConnectionProviderBase() { }
        #endregion

        public abstract void ConnectionToTargetStarted(Target target);

        public abstract void ConnectionToTargetCancelled(Target target);

        public abstract void ConnectionToTargetCancelled(string targetDisplayName);

        public virtual void ConnectionToTargetComplete(Target target)
        {
            // The count has no lower bound, so extra completions take it below zero.
            TargetCount--;
        }

        public abstract void ConnectionToTargetFailed(Target target);

        public abstract void SetTargetCommunicationError(Target target, string title, string body);

        public abstract void UpdateTargetConnectionProgress(Target target, string display, int progressPercent);
    }
}
