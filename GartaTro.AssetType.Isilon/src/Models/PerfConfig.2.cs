/*
 * Carries the per-node summary that GetPerformanceConfiguration builds from IsilonPerf's node
 * state: the cluster name, the collection window in UTC, a sample interval and one NodeStat per
 * node. That method sets NodeId, Latency and OperationsTotal directly, and each other NodeStat
 * field only when its source is zero or more, so those nullable fields can stay null.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Isilon.Models
{
    public class PerfConfig
    {
        public PerfConfig()
        {
            NodeStats = new List<NodeStat>();
        }

        public TimeSpan SampleInterval { get; set; }

        public DateTime CollectionStart { get; set; }

        public DateTime CollectionEnd { get; set; }

        public string ClusterName { get; set; }

        public List<NodeStat> NodeStats { get; set; }
    }

    public class NodeStat
    {
        public long NodeId { get; set; }

        public long? Latency { get; set; }

        public long? OperationsTotal { get; set; }

        public long? OperationsNamespaceRead { get; set; }

        public long? OperationsWrite { get; set; }

        public long? OperationsSessionState { get; set; }

        public long? OperationsStateChange { get; set; }

        public long? OperationsOther { get; set; }

        public long? OperationsCreate { get; set; }

        public long? ClientsActive { get; set; }

        public long? ClientsConnected { get; set; }

        public long? HighestCacheAge { get; set; }

        public long? LowestCacheAge { get; set; }

        public long? OperationsDelete { get; set; }
    }
}
