/*
 * Adds ScaleIO gateway, system, protection domain, storage pool and storage mode fields to the
 * shared persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesScaleIOPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string Gateway { get; set; }
        public string ProtectionDomain { get; set; }
        public string StorageMode { get; set; }
        public string StoragePool { get; set; }
        public string System { get; set; }
        /// <summary>
        /// VolumeName is the ScaleIO volume, separate from the inherited PersistentVolumeName.
        /// </summary>
        public string VolumeName { get; set; }
        public string ReadOnly { get; set; }

    }
}
