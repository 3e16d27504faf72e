/*
 * Holds one stateful set's replica counts, revisions, update strategy and pod template settings
 * for a cluster and namespace.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesStatefulSet
    {
        public string StatefulSetName { get; set; }
        public string UID { get; set; }
        public string Cluster { get; set; }
        public string NameSpace { get; set; }
        public string PodManagementPolicy { get; set; }
        /// <summary>
        /// Replica counts and CollisionCount are ints that default to 0, so an unset value reads
        /// the same as a real zero.
        /// </summary>
        public int NumberOfReplicas { get; set; }
        public int AvailableReplicas { get; set; }
        public int ReadyReplicas { get; set; }
        public int UpdatedReplicas { get; set; }
        public int CollisionCount { get; set; }
        public string CurrentRevision { get; set; }
        public string UpdatedRevision { get; set; }
        public string UpdateStategy { get; set; }
        public string SchedulerName { get; set; }
        /// <summary>
        /// The grace period is an int count of seconds and defaults to 0 when unset.
        /// </summary>
        public int TerminationGracePeriodSeconds { get; set; }
        public string DnsPolicy { get; set; }
        public string HostName { get; set; }
    }
}
