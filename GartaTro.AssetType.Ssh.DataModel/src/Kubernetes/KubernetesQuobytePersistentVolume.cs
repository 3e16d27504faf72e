/*
 * Adds Quobyte group, VolumeID, tenant, volume and read-only values to the inherited
 * persistent-volume fields. Each value is held as a nullable string with no parsing.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesQuobytePersistentVolume : KubernetesPersistentVolume
    {
        public string? Group { get; set; }                    //spec.quobyte.group
        public string? VolumeID { get; set; }                 //spec.quobyte.qualityOfService
        public string? Tenant { get; set; }                   //spec.quobyte.tenant
        public string? Volume { get; set; }                   //spec.quobyte.volume
        public string? ReadOnly { get; set; }                 //spec.quobyte.readOnly

    }
}
