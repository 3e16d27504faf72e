/*
 * Defines two performance snapshot shapes: an obsolete one with float counters and a disk activity
 * list, and a WMI one with nullable ulong counters plus per-database entries.
 */
using System;
using System.Collections.Generic;
using GartaTro.AssetType.SqlServer.Performance;

namespace GartaTro.AssetType.SqlServer.Models
{
    /// <summary>
    /// Any use of this type is flagged as obsolete; its counters are floats, unlike the
    /// whole-number counters of the WMI model below.
    /// </summary>
    [System.Obsolete("This model is only kept for the legacy workloads SQL performance collector. Once SQL performance fully moves to WMI this can be removed.")]
    public class SqlServerPerformanceModel
    {
        public IList<DiskActivityInfo> DiskActivityInfo { get; set; }
        public float TransactionsPerSecond { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public int UserConnections { get; set; }
        public float LocksPerSecond { get; set; }
        public float BufferHit { get; set; }
        public float PageLifeExpectancy { get; set; }
        public float LazyWrites { get; set; }
        public float CompilationRequests { get; set; }
        public float BatchRequests { get; set; }
    }
    public class SqlServerWmiPerformanceModel
    {
        public SqlServerWmiPerformanceModel()
        {
            // Starts with an empty database list so per-database samples can be added directly;
            // Timestamp keeps the default DateTimeOffset until it is set.
            Databases = new List<DatabasePerformanceModel>();
        }

        public DateTimeOffset Timestamp { get; set; }
        public IList<DatabasePerformanceModel> Databases { get; set; }
        /// <summary>
        /// The counters are nullable, so null can mark a value that was not read, as distinct from
        /// a real reading of zero.
        /// </summary>
        public ulong? UserConnections { get; set; }
        public ulong? LockWaitsPerSecond { get; set; }
        public ulong? SqlCompilationsPerSecond { get; set; }
        public ulong? LockWaitTimeMs { get; set; }
        public ulong? NumberOfDeadlocksPerSecond { get; set; }
        public ulong? LockRequestsPerSecond { get; set; }
        public ulong? PageLifeExpectancy { get; set; }
        public ulong? BufferCacheHitRatio { get; set; }
        /// <summary>
        /// The hit ratio and its base are stored as separate raw counter values; the ratio is
        /// BufferCacheHitRatio divided by this base, so 950 over 1000 gives 95%.
        /// </summary>
        public ulong? BufferCacheHitRatioBase { get; set; }
        public ulong? LazyWritesPerSecond { get; set; }
        public ulong? BatchRequestsPerSecond { get; set; }
        public ulong? ForwardedRecordsPerSecond { get; set; }
        public ulong? FullScansPerSecond { get; set; }
        public ulong? PageSplitsPerSecond { get; set; }
        public ulong? MemoryGrantsPending { get; set; }

    }
}
