/*
 * Holds the fields shared by every persistent volume. It is the base class that each
 * source-specific volume type extends with its own settings.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesPersistentVolume
    {
        public string PersistentVolumeName { get; set; } 
        public string Uid { get; set; }
        public string Cluster { get; set; }
        public string AccessMode { get; set; }
        public string VolumeMode { get; set; } 
        public string Phase { get; set; }
        /// <summary>
        /// Capacity is in bytes as a double; 10 GiB, for example, is 10,737,418,240.
        /// </summary>
        public double CapacityBytes { get; set; }
        public string StorageClassName { get; set; }
        public string ReclaimPolicy { get; set; }
        /// <summary>
        /// Pvc, PvcNameSpace and PvcUid together identify the bound claim. They are independent
        /// strings, and nothing here keeps them set together.
        /// </summary>
        public string Pvc { get; set; }
        public string PvcNameSpace { get; set; }
        public string PvcUid { get; set; }
        public string VolumeSource { get; set; }
        public DateTime? CreationTime { get; set; }
        /// <summary>
        /// CSI driver and the handle that identifies the volume to it (spec.csi), when set.
        /// </summary>
        public string Driver { get; set; }
        public string VolumeHandle { get; set; }
    }
}
