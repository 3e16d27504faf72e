/*
 * Describes one storage class with its provisioner, binding, reclaim and expansion settings.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesStorageClass
    {
        public string StorageClassName { get; set; }
        public string Uid { get; set; }
        public string Cluster { get; set; }
        public string FilesystemType { get; set; }
        public string ArrayId { get; set; }
        public string Provisioner { get; set; }
        /// <summary>
        /// Defaults to false, so a class with the setting absent reads as not expandable.
        /// </summary>
        public bool AllowVolumeExpansion { get; set; }
        public string ReclaimPolicy { get; set; }
        public string VolumeBindingMode { get; set; }
        /// <summary>
        /// Nullable, so a missing creation time stays null.
        /// </summary>
        public DateTime? CreationTimestamp { get; set; }
    }
}
