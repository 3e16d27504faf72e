/*
 * Row model for the StatefulSet sheet of the inventory report. Each property fills one column,
 * whose header text and cell type come from its Column attribute. The Sheet attribute gives the
 * sheet name. The type carries only data, with no logic.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// Coverage tools skip this type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Sheet("StatefulSet", false, true)]
    public class SheetStatefulSet
    {
        [Column("StatefulSet Name", DataType.String)]
        public string StatefulSetName { get; set; }

        [Column("UID", DataType.String)]
        public string UID { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Name Space", DataType.String)]
        public string NameSpace { get; set; }

        [Column("Pod Management Policy", DataType.String)]
        public string PodManagementPolicy { get; set; }

        /// <summary>
        /// The replica counts are longs written as Integer cells, so a count that is never set
        /// shows as 0, not as a blank cell.
        /// </summary>
        [Column("No. of Replicas", DataType.Integer)]
        public long NumberOfReplicas { get; set; }

        [Column("Available Replicas", DataType.Integer)]
        public long AvailableReplicas { get; set; }

        [Column("Ready Replicas", DataType.Integer)]
        public long ReadyReplicas { get; set; }

        [Column("Updated Replicas", DataType.Integer)]
        public long UpdatedReplicas { get; set; }

        /// <summary>
        /// Like the replica counts, an unset collision count writes 0.
        /// </summary>
        [Column("Collision Count", DataType.Integer)]
        public long CollisionCount { get; set; }

        /// <summary>
        /// Both revisions are plain strings copied from the stateful set's status; they are not
        /// compared or parsed here.
        /// </summary>
        [Column("Current Revision", DataType.String)]
        public string CurrentRevision { get; set; }

        [Column("Updated Revision", DataType.String)]
        public string UpdatedRevision { get; set; }

        [Column("Update Strategy", DataType.String)]
        public string UpdateStrategy { get; set; }

        [Column("Scheduler Name", DataType.String)]
        public string SchedulerName { get; set; }

        /// <summary>
        /// Unit is seconds, as the header says; an unset value writes 0.
        /// </summary>
        [Column("Termination Grace Period (sec)", DataType.Integer)]
        public long TerminationGracePeriod { get; set; }

        [Column("DNS Policy", DataType.String)]
        public string DnsPolicy { get; set; }

        [Column("Host Name", DataType.String)]
        public string HostName { get; set; }
    }
}
