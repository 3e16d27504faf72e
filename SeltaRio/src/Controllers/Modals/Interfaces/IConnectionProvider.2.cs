/*
 * Same per-target callbacks as IConnection, without StartConnection.
 */
using DotNetPLog;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionProvider
    {
        void ConnectionToTargetStarted(Target target);
        void ConnectionToTargetCancelled(Target target);
        void ConnectionToTargetCancelled(string targetDisplayName);
        void ConnectionToTargetComplete(Target target);
        void ConnectionToTargetFailed(Target target);
        void SetTargetCommunicationError(Target target, string title, string body);
        void UpdateTargetConnectionProgress(Target target, string display, int progressPercent);
    }
}
