/*
 * Describes one row of the Replica Set sheet: identity, cluster and namespace, replica counts and
 * several pod-spec settings. Unlike the persistent-volume sheets it has no styled numeric column,
 * so it does not import the Generators namespace. Each integer column takes only a header and
 * DataType.Integer.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [Sheet("Replica Set", default, true)]
    [ExcludeFromCodeCoverage]
    public class SheetReplicaSets
    {
        [Column("Replica Set Name", DataType.String)]
        public string ReplicaSetName { get; set; }

        [Column("UID", DataType.String)]
        public string UID { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Name Space", DataType.String)]
        public string NameSpace { get; set; }

        [Column("Restart Policy", DataType.String)]
        public string RestartPolicy { get; set; }

        /// <summary>
        /// The replica counts are longs, so a count the caller never sets stays 0 and reads the
        /// same as a real zero.
        /// </summary>
        [Column("No. of Replicas", DataType.Integer)]
        public long NumberOfReplicas { get; set; }

        [Column("Available Replicas", DataType.Integer)]
        public long AvailableReplicas { get; set; }

        [Column("Ready Replicas", DataType.Integer)]
        public long ReadyReplicas { get; set; }

        [Column("Fully Labeled Replicas", DataType.Integer)]
        public long FullyLabeledReplicas { get; set; }

        [Column("Scheduler Name", DataType.String)]
        public string SchedulerName { get; set; }

        /// <summary>
        /// The value is a whole number of seconds in a long, matching the unit named in the header.
        /// </summary>
        [Column("Termination Grace Period (sec)", DataType.Integer)]
        public long TerminationGracePeriod { get; set; }

        [Column("DNS Policy", DataType.String)]
        public string DnsPolicy { get; set; }

        [Column("Host Name", DataType.String)]
        public string HostName { get; set; }
    }
}
