/*
 * Row model for a worksheet of Kubernetes replica sets, one object per row. It carries identity,
 * cluster and namespace text alongside replica counts and pod settings such as restart policy,
 * scheduler and DNS policy. Headers come from the Column attributes and the sheet title from the
 * Sheet attribute, and the class contains no logic.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Replica Set", false, true)]
    public class SheetKubernetesReplicaSet
    {
        [Column(Name = "Replica Set Name")]
        public string ReplicaSetName { get; set; }

        [Column(Name = "UID")]
        public string UID { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Name Space")]
        public string NameSpace { get; set; }

        [Column(Name = "Restart Policy")]
        public string RestartPolicy { get; set; }

        /// <summary>
        /// The four replica counts and the grace period use the numeric column form with integer
        /// styling. They are non-nullable ints, so an unset count holds 0 rather than null.
        /// </summary>
        [Column("No. of Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int NumberOfReplicas { get; set; }

        [Column("Available Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int AvailableReplicas { get; set; }

        [Column("Ready Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int ReadyReplicas { get; set; }

        [Column("Fully Labeled Replicas", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int FullyLabeledReplicas { get; set; }

        [Column(Name = "Scheduler Name")]
        public string SchedulerName { get; set; }

        [Column("Termination Grace Period (sec)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int TerminationGracePeriodSeconds { get; set; }

        [Column(Name = "DNS Policy")]
        public string DnsPolicy { get; set; }

        [Column(Name = "Host Name")]
        public string HostName { get; set; }
    }
}
