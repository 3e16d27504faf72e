/*
 * Bundles what one performance-gathering pass needs: the previous entry, progress reporting,
 * cancellation, the NetApp connector, and the CPU and volume request descriptions. NodeEntities
 * carries instance names as one string with one query, while VolumeEntities carries lists of
 * instance UUIDs and queries.
 */
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Helper;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GartaTro.AssetType.NetApp.Models
{
    public class GatherPerformanceExecutionContext
    {
        public NetAppPerformanceEntry PreviousEntry { get; set; }
        public IProgress<IProgressDetails> ProgressReport { get; set; }
        public NodeEntities CpuPerformanceRequest { get; set; }
        public VolumeEntities VolumePerformanceRequest { get; set; }
        public INetAppConnector Connection { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
    public class NodeEntities
    {
        public string InstanceNames { get; set; }
        public string Query { get; set; }
    }
    public class VolumeEntities
    {
        public List<string> ListOfInstanceUuids { get; set; }
        public List<string> Queries { get; set; }
    }

}
