/*
 * Holds fixed kubectl command lines that list cluster resources as JSON, plus one builder for a
 * per-node describe command. The text is meant for a shell that has both kubectl and jq available,
 * since several commands pipe into jq.
 */
namespace GartaTro.AssetType.Ssh.Helpers
{
    public static class KubernetesConstants
    {
        public const string SshKubernetesGetClusterIpCommand = @"kubectl cluster-info";
        public const string SshKubernetesGetNodesAllNamespacesCommand = @"kubectl get nodes --all-namespaces -o json";
        /// <summary>
        /// Piping through jq -c compacts the JSON onto a single line. The commands without this
        /// pipe return kubectl's own indented JSON.
        /// </summary>
        public const string SshKubernetesGetPodsAndContainersAllNamespacesCommand = @"kubectl get pods --all-namespaces -o json | jq -c";
        public const string SshKubernetesGetStatefulSetsAllNamespacesCommand = @"kubectl get StatefulSet --all-namespaces -o json |jq -c";
        public const string SshKubernetesGetReplicaSetsAllNamespacesCommand = @"kubectl get ReplicaSets --all-namespaces -o json |jq -c";
        public const string SshKubernetesGetVolumeSnapshotContentsAllNamespacesCommand = @"kubectl get VolumeSnapshotContents -o json --all-namespaces";
        public const string SshKubernetesGetVolumeSnapshotsAllNamespacesCommand = @"kubectl get VolumeSnapshots -o json --all-namespaces";
        /// <summary>
        /// Storage classes are cluster-scoped, so this command omits --all-namespaces.
        /// </summary>
        public const string SshKubernetesGetStorageClassesAllNamespacesCommand = @"kubectl get storageclasses -o json";
        public const string SshKubernetesGetNodeVolumeAttachmentAllNamespacesCommand = @"kubectl get volumeattachments  -o json | jq -c";
        public const string SshKubernetesGetPersistentVolumeClaimsAllNamespacesCommand = @"kubectl get PersistentVolumeclaims --all-namespaces -o json |jq -c";
        public const string SshKubernetesGetPersistentVolumesAllNamespacesCommand = @"kubectl get PersistentVolume --all-namespaces -o json | jq -c";
        /// <summary>
        /// jq .clientVersion keeps only the client part of kubectl's version output. The result is
        /// not compacted.
        /// </summary>
        public const string GetKubectlVersionCommand = @"kubectl version -o json | jq .clientVersion";
        public const string SshKubernetesGetCsiDriversAllNamespacesCommand = @"kubectl get CSIDrivers -o json --all-namespaces";
        public const string SshKubernetesGetCsiStorageCapacityAllNamespacesCommand = @"kubectl get CSIStorageCapacities -o json --all-namespaces";
        
        /// <summary>
        /// The name is inserted as given, with no quoting, and the output is kubectl's plain-text
        /// description rather than JSON. For example, node "worker-1" yields "kubectl describe node
        /// worker-1".
        /// </summary>
        public static string GetSshKubernetesDescribeNodeCommand(string nodeName)
        {
            return $"kubectl describe node {nodeName}";
        }
    }
}
