/*
 * Adds the Photon persistent-disk id and file-system type to the shared persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesPhotonPdPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string PdId { get; set; }

    }
}
