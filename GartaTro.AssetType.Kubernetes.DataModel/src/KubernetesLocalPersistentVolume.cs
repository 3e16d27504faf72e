/*
 * Adds the file-system type and host path of a local volume to the shared persistent-volume
 * fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesLocalPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string Path { get; set; }

    }
}
