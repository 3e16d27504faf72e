/*
 * Adds the Flocker dataset name and UUID, both as text, to the fields inherited from
 * KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesFlockerPersistentVolume : KubernetesPersistentVolume
    {
        public string DatasetName { get; set; }
        public string DatasetUuid { get; set; }
    }
}
