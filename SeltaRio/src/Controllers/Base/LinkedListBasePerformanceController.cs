/*
 * Chain step that also receives collection progress: per-target progress reports, target
 * communication errors, and a count of executed VMs.
 */
using DotNetPLog;
using SeltaRio.Controllers.Interfaces;

namespace SeltaRio.Controllers.Base
{
    public abstract class LinkedListBasePerformanceController : LinkedListBaseController, ICollectorRunProgress
    {
        public abstract void SetTargetCommunicationError(Target target);

        public abstract void UpdateProgress(TargetProgressReport report);

        public abstract void UpdateProgressVMPerformance(int numExecutedVMs);
    }
}
