/*
 * Adds Ceph RBD image, pool, file-system type and a text read-only flag to the fields inherited
 * from KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesRbdPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string Image { get; set; }
        public string Pool { get; set; }
        public string ReadOnly { get; set; }

    }
}
