/*
 * Adds a StorageOS volume's filesystem type, volume name, volume namespace and read-only setting
 * to the inherited persistent-volume fields, all as nullable strings.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesStorageOsPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                   //spec.storageos.fsType
        public string? VolumeName { get; set; }               //spec.storageos.volumeName
        public string? VolumeNamespace { get; set; }          //spec.storageos.volumenamespace
        public string? ReadOnly { get; set; }                 //spec.storageos.readOnly

    }
}
