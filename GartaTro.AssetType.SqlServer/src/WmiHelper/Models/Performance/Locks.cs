namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// Average wait per waiting request = LockWaitTimeMs / LockWaitsPersec, e.g. 600 / 20 = 30 ms.
    /// Skip it when the number of waits is zero or null.
    /// </summary>
    public class Locks : WMIInstance
    {
        /// <summary>
        /// Number of lock requests per second that required the caller to wait.
        /// </summary>
        [Attributes.NameProperty("LockWaitsPersec")]
        public ulong? LockWaitsPersec { get; set; }

        /// <summary>
        /// Total wait time (in milliseconds) for locks in the last second.
        /// </summary>
        [Attributes.NameProperty("LockWaitTimems")]
        public ulong? LockWaitTimeMs { get; set; }

        /// <summary>
        /// Number of lock requests that resulted in a deadlock per second.
        /// </summary>
        [Attributes.NameProperty("NumberofDeadlocksPersec")]
        public ulong? NumberofDeadlocksPersec { get; set; }

        /// <summary>
        /// Number of new locks and lock conversions per second requested from the lock manager.
        /// </summary>
        [Attributes.NameProperty("LockRequestsPersec")]
        public ulong? LockRequestsPersec { get; set; }
    }
}
