/*
 * Adds the Portworx volume id, file-system type and a text read-only flag to the fields inherited
 * from KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesPortworxPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string VolumeID { get; set; }
        public string ReadOnly { get; set; }
    }
}
