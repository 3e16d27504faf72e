namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    /// <summary>
    /// Used to share the target info over multiple schema commands (Nodes, Pods, etc)
    /// </summary>
    public class KubernetesClusterTargetInformation
    {
        /// <summary>
        /// Filled once and then reused by every schema command, so all of them report the same
        /// cluster and user.
        /// </summary>
        public string ClusterIp { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Status and Message describe the outcome of reaching the target, apart from any single
        /// resource.
        /// </summary>
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
