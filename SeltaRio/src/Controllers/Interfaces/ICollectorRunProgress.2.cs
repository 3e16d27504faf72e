/*
 * Receiver of per-target progress reports and target communication errors during a run.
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
