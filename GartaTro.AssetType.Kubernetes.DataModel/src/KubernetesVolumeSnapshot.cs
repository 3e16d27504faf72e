/*
 * Describes one volume snapshot, its source and class, and the snapshot content it is bound to.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesVolumeSnapshot
    {
        public string VolumeSnapshotName { get; set; }
        public string Uid { get; set; }
        public string Cluster { get; set; }
        public string NameSpace { get; set; }
        public string VolumeSnapshotSource { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Names the bound snapshot content; nothing here checks that such a content entry exists.
        /// </summary>
        public string BoundVolumeSnapshotContentName { get; set; }
        public double RestoreSizeBytes { get; set; }
        /// <summary>
        /// Defaults to false when unset.
        /// </summary>
        public bool ReadyToUse { get; set; }
        public DateTime? CreationTimestamp { get; set; }
    }
}
