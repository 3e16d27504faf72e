/*
 * Holds the per-node summary that IsilonPerf.GetPerformanceConfiguration fills: the UTC collection
 * window, a fixed sample interval, the cluster name and one NodeStat per node.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Isilon.Models
{
    public class PerfConfig
    {
        public TimeSpan SampleInterval { get; set; }
        public DateTime CollectionStart { get; set; }
        public DateTime CollectionEnd { get; set; }
        public string ClusterName { get; set; }
        public List<NodeStat> NodeStats { get; set; }

        public PerfConfig()
        {
            
            NodeStats = new List<NodeStat>();
        }
    }

    /// <summary>
    /// Nullable counters stay null when IsilonPerf found them negative. HighestCacheAge and
    /// LowestCacheAge carry the largest and smallest cache page ages seen.
    /// </summary>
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
