/*
 * Adds a Portworx volume's filesystem type, volume ID and read-only setting to the inherited
 * persistent-volume fields, with the read-only setting kept as text.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesPortworxPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                //spec.portworxVolume.fsType
        public string? VolumeID { get; set; }              //spec.portworxVolume.volumeID
        public string? ReadOnly { get; set; }              //spec.portworxVolume.readOnly

    }
}
