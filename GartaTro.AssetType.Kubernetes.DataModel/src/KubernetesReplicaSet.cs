/*
 * Holds one replica set's replica counts and pod template settings for a cluster and namespace.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesReplicaSet
    {
        public string ReplicaSetName { get; set; }
        public string UID { get; set; }
        public string Cluster { get; set; }
        public string NameSpace { get; set; }
        public string RestartPolicy { get; set; }
        /// <summary>
        /// Replica counts are plain ints that default to 0, so an unset count cannot be told apart
        /// from a real zero.
        /// </summary>
        public int NumberOfReplicas { get; set; }
        public int AvailableReplicas { get; set; }
        public int ReadyReplicas { get; set; }
        public int FullyLabeledReplicas { get; set; }
        public string SchedulerName { get; set; }
        public int TerminationGracePeriodSeconds { get; set; }
        public string DnsPolicy { get; set; }
        public string HostName { get; set; }
    }
}
