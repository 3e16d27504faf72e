/*
 * Adds the CephFS path and a read-only setting, kept as text rather than a bool, to the shared
 * persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesCephfsPersistentVolume : KubernetesPersistentVolume
    {
        public string Path { get; set; }
        public string ReadOnly { get; set; }

    }
}
