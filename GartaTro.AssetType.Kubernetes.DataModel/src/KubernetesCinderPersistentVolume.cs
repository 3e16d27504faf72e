/*
 * Adds the Cinder file-system type, volume id and read-only setting, all as text, to the fields
 * inherited from KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesCinderPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string VolumeId { get; set; }
        public string ReadOnly { get; set; }
    }
}
