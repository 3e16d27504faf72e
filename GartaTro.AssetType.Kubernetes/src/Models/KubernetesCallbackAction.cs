namespace GartaTro.AssetType.Kubernetes.Models
{
    /// <summary>
    /// A state change of one cluster (its server address), passed to KubernetesGatherOptions.OnClusterUpdate.
    /// </summary>
    public class KubernetesCallbackAction
    {
        public string Cluster { get; set; }

        public ClusterStatus Status { get; set; }
    }
}
