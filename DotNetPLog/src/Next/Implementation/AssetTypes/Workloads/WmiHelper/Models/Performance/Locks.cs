/*
 * Holds SQL Server lock counters as nullable unsigned 64-bit values: lock waits, lock requests and
 * deadlocks per second, plus lock wait time in milliseconds.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class Locks : WMIInstance
    {
        [NameProperty("LockWaitsPersec")]
        public ulong? LockWaitsPersec { get; set; }
        [NameProperty("LockWaitTimems")]
        public ulong? LockWaitTimeMs { get; set; }
        [NameProperty("NumberofDeadlocksPersec")]
        public ulong? NumberofDeadlocksPersec { get; set; }
        [NameProperty("LockRequestsPersec")]
        public ulong? LockRequestsPersec { get; set; }
    }
}
