/*
 * Row model for a worksheet of Kubernetes stateful sets, laid out like the replica set sheet. It
 * adds pod management policy, updated-replica and collision counts, current and updated revisions,
 * and the update strategy. Each property's Column attribute gives its header, and numeric columns
 * use the positional form that declares a number type and integer style. The class only carries
 * values and has no behaviour.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 StatefulSet", false, true)]
    public class SheetKubernetesStatefulSet
    {
        [Column(Name = "StatefulSet Name")]
        public string StatefulSetName { get; set; }

        [Column(Name = "UID")]
        public string UID { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Name Space")]
        public string NameSpace { get; set; }

        [Column(Name = "Pod Management Policy")]
        public string PodManagementPolicy { get; set; }

        [Column("No. of Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int NumberOfReplicas { get; set; }

        [Column("Available Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int AvailableReplicas { get; set; }

        [Column("Ready Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int ReadyReplicas { get; set; }

        /// <summary>
        /// Updated and collision counts are plain ints like the other replica counts, so a stateful
        /// set that never reported them holds 0.
        /// </summary>
        [Column("Updated Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int UpdatedReplicas { get; set; }

        [Column("Collision Count", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int CollisionCount { get; set; }

        [Column(Name = "Current Revision")]
        public string CurrentRevision { get; set; }

        [Column(Name = "Updated Revision")]
        public string UpdatedRevision { get; set; }

        [Column(Name = "Update Stategy")]
        public string UpdateStategy { get; set; }

        [Column(Name = "Scheduler Name")]
        public string SchedulerName { get; set; }

        /// <summary>
        /// The termination grace period is in seconds, as its header states, and shares the integer
        /// styling of the counts.
        /// </summary>
        [Column("Termination Grace Period (sec)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int TerminationGracePeriodSeconds { get; set; }

        [Column(Name = "DNS Policy")]
        public string DnsPolicy { get; set; }

        [Column(Name = "Host Name")]
        public string HostName { get; set; }
    }
}
