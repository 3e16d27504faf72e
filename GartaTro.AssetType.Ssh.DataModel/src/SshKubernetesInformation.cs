using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// Kubernetes inventory seen from one SSH host through kubectl: the Kubernetes inventory, with
    /// every list starting empty, plus the persistent volumes gathered without a source type.
    /// </summary>
    public class SshKubernetesInformation : KubernetesInventory
    {
        public SshKubernetesInformation() : base(null)
        {
        }

        public List<KubernetesPersistentVolume> PersistentVolumes { get; set; } = new List<KubernetesPersistentVolume>();
    }
}
