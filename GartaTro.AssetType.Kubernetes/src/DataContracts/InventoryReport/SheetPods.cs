/*
 * Describes one row of the "Pods" worksheet. It covers a pod's identity, its placement on a node
 * and host, addresses, scheduling settings, timestamps and four readiness condition flags. The
 * Sheet attribute names the sheet with header merging off, and each Column attribute fixes the
 * header text and cell data type. The class is only a data holder and is excluded from coverage.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using ExcelGeneration.Attributes;
    using ExcelGeneration.Models;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [Sheet(sheetName: "Pods", mergeCellsInHeader: false)]
    [ExcludeFromCodeCoverage]
    public class SheetPods
    {
        [Column(header: "Pod Name", dataType: DataType.String)]
        public string PodName { get; set; }

        [Column(header: "UID", dataType: DataType.String)]
        public string UID { get; set; }

        [Column(header: "Name Space", dataType: DataType.String)]
        public string NameSpace { get; set; }

        /// <summary>
        /// A node name alone can repeat across clusters, so pairing NodeName with Cluster is what
        /// picks out a single row on the Nodes sheet.
        /// </summary>
        [Column(header: "Node Name", dataType: DataType.String)]
        public string NodeName { get; set; }

        [Column(header: "Host Name", dataType: DataType.String)]
        public string HostName { get; set; }

        [Column(header: "Cluster", dataType: DataType.String)]
        public string Cluster { get; set; }

        [Column(header: "Phase", dataType: DataType.String)]
        public string Phase { get; set; }

        [Column(header: "Host IP", dataType: DataType.String)]
        public string HostIp { get; set; }

        [Column(header: "Pod IP", dataType: DataType.String)]
        public string PodIp { get; set; }

        [Column(header: "QOS Class", dataType: DataType.String)]
        public string QosClass { get; set; }

        [Column(header: "DNS Policy", dataType: DataType.String)]
        public string DnsPolicy { get; set; }

        [Column(header: "Restart Policy", dataType: DataType.String)]
        public string RestartPolicy { get; set; }

        [Column(header: "Scheduler Name", dataType: DataType.String)]
        public string SchedulerName { get; set; }

        /// <summary>
        /// Priority is held as text, so a numeric priority has to be converted to a string by the
        /// code that fills the row.
        /// </summary>
        [Column(header: "Priority", dataType: DataType.String)]
        public string Priority { get; set; }

        [Column(header: "Priority Class Name", dataType: DataType.String)]
        public string PriorityClassName { get; set; }

        [Column(header: "Creation Time Stamp", dataType: DataType.String)]
        public DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// StartTime and CreationTimeStamp are non-nullable DateTime values. A pod that has not
        /// started still carries DateTime.MinValue unless a time is assigned.
        /// </summary>
        [Column(header: "Start Time", dataType: DataType.String)]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The four flags are plain bools that default to false. An unset condition and a condition
        /// reported as false therefore look the same in the sheet.
        /// </summary>
        [Column(header: "Initialized?", dataType: DataType.Boolean)]
        public bool IsInitialized { get; set; }

        [Column(header: "Ready?", dataType: DataType.Boolean)]
        public bool IsReady { get; set; }

        [Column(header: "Containers Ready?", dataType: DataType.Boolean)]
        public bool AreContainersReady { get; set; }

        [Column(header: "Pod Scheduled?", dataType: DataType.Boolean)]
        public bool IsPodScheduled { get; set; }
    }
}
