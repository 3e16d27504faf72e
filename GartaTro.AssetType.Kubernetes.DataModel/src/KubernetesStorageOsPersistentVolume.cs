/*
 * Adds StorageOS volume name and namespace, file-system type and a text read-only flag to the
 * persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesStorageOsPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string VolumeName { get; set; }
        public string VolumeNamespace { get; set; }
        public string ReadOnly { get; set; }
    }
}
