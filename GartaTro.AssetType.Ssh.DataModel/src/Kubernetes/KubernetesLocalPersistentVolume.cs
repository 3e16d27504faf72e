/*
 * Adds a local persistent volume's filesystem type and host path to the inherited
 * persistent-volume fields.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesLocalPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                  //spec.local.fsType
        public string? Path { get; set; }                    //spec.local.path

    }
}
