/*
 * Describes one volume snapshot content, the driver and handle behind it, and the snapshot it
 * points back to.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesVolumeSnapshotContent
    {
        public string VolumeSnapshotContentName { get; set; }
        public string Uid { get; set; }
        public string Cluster { get; set; }
        /// <summary>
        /// The name and namespace together identify the snapshot this content refers back to.
        /// </summary>
        public string RefVolumeSnapshotName { get; set; }
        public string RefVolumeSnapshotNameSpace { get; set; }
        public string VolumeSnapshotClassName { get; set; }
        public string VolumeSnapshotContentSource { get; set; }
        public string Driver { get; set; }
        public double RestoreSizeBytes { get; set; }
        public bool ReadyToUse { get; set; }
        public string DeletionPolicy { get; set; }
        /// <summary>
        /// This is a plain int, unlike the nullable grace period on node volume attachments, so an
        /// absent value reads as 0.
        /// </summary>
        public int DeletionGracePeriodSeconds { get; set; }
        public string SnapshotHandle { get; set; }
        public DateTime? CreationTime { get; set; }
    }
}
