using System;
using System.Collections.Generic;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    /// <summary>
    /// A single timestamped WMI sample. A null counter means no value was filled in, which is not
    /// the same as a reading of zero.
    /// </summary>
    public class SqlServerWmiPerformanceModel
    {
        public SqlServerWmiPerformanceModel()
        {
            this.Databases = new List<DatabasePerformanceModel>();
        }

        public DateTimeOffset Timestamp { get; set; }

        public IList<DatabasePerformanceModel> Databases { get; set; }

        public ulong? UserConnections { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? LockWaitsPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? SqlCompilationsPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? LockWaitTimeMs { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? NumberOfDeadlocksPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? LockRequestsPerSecond { get; set; }

        public ulong? PageLifeExpectancy { get; set; }

        /// <summary>
        /// The ratio counter needs this base value as its denominator when a percentage is worked
        /// out.
        /// </summary>
        public ulong? BufferCacheHitRatio { get; set; }

        public ulong? BufferCacheHitRatioBase { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? LazyWritesPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? BatchRequestsPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? ForwardedRecordsPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? FullScansPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? PageSplitsPerSecond { get; set; }

        // ulong dealing with large values cannot be negative
        public ulong? MemoryGrantsPending { get; set; }
    }
}
