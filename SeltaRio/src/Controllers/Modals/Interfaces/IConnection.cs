/*
 * Lifecycle callbacks for connecting to targets. StartConnection takes only an address, and the
 * later calls report on the resulting Target: started, cancelled, completed, failed, a titled
 * communication error, or a progress update with display text and a percentage. Every member after
 * StartConnection matches IConnectionProvider one for one, so a single class can satisfy both
 * contracts with the same methods.
 */
using DotNetPLog;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnection
    {
        /// <summary>
        /// Starts the connection.
        /// This is where you add each target to the connecting modal.
        /// </summary>
        /// <param name="address">The target we are connecting to's address.</param>
        void StartConnection(string address);

        /// <summary>
        /// Called once a target connection is started.
        /// </summary>
        /// <param name="target">Target object representation of the target we are connecting to</param>
        void ConnectionToTargetStarted(Target target);

        /// <summary>
        /// Called once a target connection is cancelled.
        /// Marks target as connection cancelled.
        /// </summary>
        /// <param name="target">Target object representation of the target we are connecting to</param>
        void ConnectionToTargetCancelled(Target target);

        /// <summary>
        /// Same cancellation as the Target overload, but the target is identified only by its
        /// display string, so the caller needs no Target object.
        /// </summary>
        void ConnectionToTargetCancelled(string targetDisplayName);

        /// <summary>
        /// Called once a target connection is completed.
        /// Marks target as connected.
        /// </summary>
        /// <param name="target">Target object representation of the target we are connecting to</param>
        void ConnectionToTargetComplete(Target target);

        /// <summary>
        /// Called once a target connection has failed.
        /// Marks target as not connected or failed.
        /// </summary>
        /// <param name="target">Target object representation of the target we are connecting to</param>
        void ConnectionToTargetFailed(Target target);
        /// <summary>
        /// Unlike ConnectionToTargetFailed, this carries a title and a body, so the error can be
        /// shown with its own heading and text.
        /// </summary>
        void SetTargetCommunicationError(Target target, string title, string body);

        /// <summary>
        /// Updates the status of the target's connection.
        /// </summary>
        /// <param name="target">Target in which we are connecting to</param>
        /// <param name="display">Status message to set</param>
        /// <param name="progressPercent">Percentage of progress we are at</param>
        void UpdateTargetConnectionProgress(Target target, string display, int progressPercent);
    }
}
