/*
 * Connection lifecycle callbacks: start by address, per-target start, cancel, complete and fail,
 * errors, and progress percentages.
 */
using DotNetPLog;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnection
    {
        void StartConnection(string address);
        void ConnectionToTargetStarted(Target target);
        void ConnectionToTargetCancelled(Target target);
        void ConnectionToTargetCancelled(string targetDisplayName);
        void ConnectionToTargetComplete(Target target);
        void ConnectionToTargetFailed(Target target);
        void SetTargetCommunicationError(Target target, string title, string body);
        void UpdateTargetConnectionProgress(Target target, string display, int progressPercent);
    }
}
