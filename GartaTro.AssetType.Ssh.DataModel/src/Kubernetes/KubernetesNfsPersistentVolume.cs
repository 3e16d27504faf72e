/*
 * Adds an NFS persistent volume's filesystem type, server and read-only setting to the inherited
 * fields. The read-only setting is held as text, not as a bool.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesNfsPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                   //spec.nfs.fsType
        public string? Server { get; set; }                   //spec.nfs.server
        public string? ReadOnly { get; set; }                 //spec.nfs.readOnly

    }
}
