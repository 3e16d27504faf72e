/*
 * Adds a Photon persistent disk's filesystem type and disk ID to the inherited persistent-volume
 * fields, both as nullable strings.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesPhotonPdPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                   //spec.photonPersistentDisk.fsType
        public string? PdId { get; set; }                     //spec.photonPersistentDisk.pdID
   
    }
}
