/*
 * Target-level connection callbacks: start, cancellation by Target or by display name, completion,
 * failure, a titled error, and progress with display text and a percentage. IConnection declares
 * the same members, and the discovery callback contracts extend this one.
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
