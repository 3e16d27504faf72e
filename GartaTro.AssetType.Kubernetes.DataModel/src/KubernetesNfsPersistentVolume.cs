/*
 * Adds the NFS server, file-system type and a text read-only flag to the fields inherited from
 * KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesNfsPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string Server { get; set; }
        public string ReadOnly { get; set; }

    }
}
