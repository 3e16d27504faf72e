/*
 * Adds a Ceph RBD volume's filesystem type, image, pool and read-only setting to the inherited
 * persistent-volume fields. The read-only setting stays a string rather than a bool.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesRbdPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                   //spec.rbd.fsType
        public string? Image { get; set; }                    //spec.rbd.image
        public string? Pool { get; set; }                     //spec.rbd.pool
        public string? ReadOnly { get; set; }                 //spec.rbd.readOnly
    }
}
