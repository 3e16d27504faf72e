/*
 * Describes one persistent volume claim with its capacity, access and binding details, plus the
 * pod and node it is recorded against.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesPersistentVolumeClaims
    {
        public string PersistentVolumeClaimName { get; set; } 
        public string Uid { get; set; }
        public string Cluster { get; set; }
        public string PodName { get; set; }
        public string NodeName { get; set; }
        public string NameSpace { get; set; }
        public string AccessMode { get; set; }
        public string Phase { get; set; }
        public double CapacityBytes { get; set; }
        public string VolumeMode { get; set; }
        /// <summary>
        /// VolumeName names the bound volume. Nothing here checks it against any
        /// KubernetesPersistentVolume.PersistentVolumeName.
        /// </summary>
        public string VolumeName { get; set; }
        public string StorageClassName { get; set; }
    }
}
