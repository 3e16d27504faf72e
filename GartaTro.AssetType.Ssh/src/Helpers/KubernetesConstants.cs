/*
 * Holds the kubectl command lines that are sent over SSH to read Kubernetes cluster data, most of
 * them as JSON for all namespaces.
 */
namespace GartaTro.AssetType.Ssh.Helpers
{
    public static class KubernetesConstants
    {
        public const string SshKubernetesGetClusterIpCommand = @"kubectl cluster-info";

        public const string SshKubernetesGetNodesAllNamespacesCommand = @"kubectl get nodes --all-namespaces -o json";

        /// <summary>
        /// Piping into "jq -c" compacts the JSON onto a single line, so the remote host needs jq
        /// installed.
        /// </summary>
        public const string SshKubernetesGetPodsAndContainersAllNamespacesCommand = @"kubectl get pods --all-namespaces -o json | jq -c";

        public const string SshKubernetesGetStatefulSetsAllNamespacesCommand = @"kubectl get StatefulSet --all-namespaces -o json |jq -c";

        public const string SshKubernetesGetReplicaSetsAllNamespacesCommand = @"kubectl get ReplicaSets --all-namespaces -o json |jq -c";

        /// <summary>
        /// No jq filter is applied here, so the output stays as kubectl's indented multi-line JSON.
        /// </summary>
        public const string SshKubernetesGetVolumeSnapshotContentsAllNamespacesCommand = @"kubectl get VolumeSnapshotContents -o json --all-namespaces";

        public const string SshKubernetesGetVolumeSnapshotsAllNamespacesCommand = @"kubectl get VolumeSnapshots -o json --all-namespaces";

        /// <summary>
        /// Storage classes are cluster-scoped, so no namespace flag is passed.
        /// </summary>
        public const string SshKubernetesGetStorageClassesAllNamespacesCommand = @"kubectl get storageclasses -o json";

        public const string SshKubernetesGetNodeVolumeAttachmentAllNamespacesCommand = @"kubectl get volumeattachments  -o json | jq -c";

        public const string SshKubernetesGetPersistentVolumeClaimsAllNamespacesCommand = @"kubectl get PersistentVolumeclaims --all-namespaces -o json |jq -c";

        public const string SshKubernetesGetPersistentVolumesAllNamespacesCommand = @"kubectl get PersistentVolume --all-namespaces -o json | jq -c";

        /// <summary>
        /// jq keeps only the clientVersion object, so server version details are dropped.
        /// </summary>
        public const string GetKubectlVersionCommand = @"kubectl version -o json | jq .clientVersion";

        public const string SshKubernetesGetCsiDriversAllNamespacesCommand = @"kubectl get CSIDrivers -o json --all-namespaces";

        public const string SshKubernetesGetCsiStorageCapacityAllNamespacesCommand = @"kubectl get CSIStorageCapacities -o json --all-namespaces";

        public static string GetSshKubernetesDescribeNodeCommand(string nodeName)
        {
            // The node name is inserted verbatim with no quoting, so "node1" gives "kubectl
            // describe node node1". The output is kubectl's text format, not JSON.
            return $@"kubectl describe node {nodeName}";
        }
    }
}
