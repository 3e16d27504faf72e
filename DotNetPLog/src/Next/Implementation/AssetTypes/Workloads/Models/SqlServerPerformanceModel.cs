/*
 * Holds one sample from the older SQL performance collector: disk activity, transactions,
 * connections, locks, buffer hits, page life, lazy writes, compilations and batch requests,
 * stamped with a time. It is marked Obsolete, and SqlServerWmiPerformanceModel carries similar
 * figures as nullable unsigned values.
 */
using System;
using System.Collections.Generic;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    [Obsolete("This model is only kept for the legacy workloads SQL performance collector. Once SQL performance fully moves to WMI this can be removed.")]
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
}
