/*
 * Describes one volume attachment to a node, with its attacher, source, lifecycle times and the
 * storage paths used to reach the device.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesNodeVolumeAttachment
    {
        public string VolumeAttachmentName { get; set; }
        public string UID { get; set; }
        public string NodeName { get; set; } 
        public string Cluster { get; set; }
        public bool IsAttached { get; set; }
        public string Attacher { get; set; }
        public string Source { get; set; }
        public DateTime? CreationTimeStamp { get; set; }
        /// <summary>
        /// Deletion time and grace period are nullable, so an attachment that is not being deleted
        /// keeps both null instead of zero.
        /// </summary>
        public DateTime? DeletionTimeStamp { get; set; }
        public int? DeletionGracePeriodSeconds { get; set; }
        public string DeviceWwn { get; set; }
        /// <summary>
        /// The numbered pairs hold at most two port names, portals and targets; any beyond the
        /// second have no property here.
        /// </summary>
        public string Fcwwpn0 { get; set; }
        public string Fcwwpn1 { get; set; }
        public string LunAddress { get; set; }
        public string Portal0 { get; set; }
        public string Portal1 { get; set; }
        public string Target0 { get; set; }
        public string Target1 { get; set; }
    }
}
