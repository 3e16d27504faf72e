/*
 * Adds the GlusterFS path and a text read-only flag to the fields inherited from
 * KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesGlusterFsVolumePersistentVolume : KubernetesPersistentVolume
    {
        public string Path { get; set; }
        public string ReadOnly { get; set; }

    }
}
