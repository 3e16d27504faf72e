/*
 * Receives per-target progress reports during a capture run and flags any target whose
 * communication failed.
 */
using DotNetPLog;

namespace SeltaRio.Controllers.Interfaces
{
    public interface ICollectorRunProgress
    {
        void UpdateProgress(TargetProgressReport report);
        void SetTargetCommunicationError(Target target);
    }
}
