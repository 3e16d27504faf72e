/*
 * Adds Quobyte group, tenant, volume, volume id and a text read-only flag to the fields inherited
 * from KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesQuobytePersistentVolume : KubernetesPersistentVolume
    {
        public string Group { get; set; }
        public string VolumeID { get; set; }
        public string Tenant { get; set; }
        public string Volume { get; set; }
        public string ReadOnly { get; set; }
    }
}
