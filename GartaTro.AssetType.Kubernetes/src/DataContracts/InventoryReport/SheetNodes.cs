/*
 * Describes one row of the "Nodes" worksheet: a node's identity, software versions, total and
 * allocatable resources, addresses, image and volume counts, and condition flags. The Sheet and
 * Column attributes carry all the layout data: sheet name, header text, cell data type and, for
 * numeric columns, a style index from DefaultStyleIndex. The class holds no logic, so converting
 * values into KiB and GiB and choosing defaults is left to whoever fills the row.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using ExcelGeneration.Attributes;
    using ExcelGeneration.Generators;
    using ExcelGeneration.Models;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [Sheet(sheetName: "Nodes", mergeCellsInHeader: false)]
    [ExcludeFromCodeCoverage]
    public class SheetNodes
    {
        [Column(header:"Node Name", dataType: DataType.String)]
        public string NodeName { get; set; }

        /// <summary>
        /// UID, Role, Cluster and Architecture pass no header argument, so their header text is
        /// left to the Column attribute's default rather than fixed here.
        /// </summary>
        [Column(dataType: DataType.String)]
        public string UID { get; set; }

        [Column(dataType: DataType.String)]
        public string Role { get; set; }

        [Column(dataType: DataType.String)]
        public string Cluster { get; set; }

        [Column(header: "Machine ID", dataType: DataType.String)]
        public string MachineId { get; set; }

        [Column(header: "OS", dataType: DataType.String)]
        public string Os { get; set; }

        [Column(header: "OS Image", dataType: DataType.String)]
        public string OsImage { get; set; }

        [Column(header: "System UUID", dataType: DataType.String)]
        public string SystemUUID { get; set; }

        [Column(dataType: DataType.String)]
        public string Architecture { get; set; }

        [Column(header: "Kublet Version", dataType: DataType.String)]
        public string KubletVersion { get; set; }

        [Column(header: "KubeProxy Version", dataType: DataType.String)]
        public string KubeProxyVersion { get; set; }

        [Column(header: "Container Run Time Version", dataType: DataType.String)]
        public string ContainerRunTimeVersion { get; set; }

        /// <summary>
        /// CPU counts are stored as long. A fractional CPU quantity has to be rounded or scaled to
        /// a whole number before it is assigned.
        /// </summary>
        [Column(header: "Total CPU", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long TotalCpu { get; set; }

        [Column(header: "Allocatable CPU", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long AllocatableCpu { get; set; }

        /// <summary>
        /// Memory is in KiB, while the storage and image sizes below are in GiB. For example, a
        /// node with 16 GiB of memory is stored here as 16 × 1024 × 1024 = 16,777,216.
        /// </summary>
        [Column(header: "Total Memory (KiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long TotalMemoryKiB { get; set; }

        [Column(header: "Allocatable Memory (KiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long AllocatableMemoryKiB { get; set; }

        /// <summary>
        /// GiB columns hold whole numbers, so a size such as 1.5 GiB cannot be stored exactly and
        /// must be rounded by the code that fills the row.
        /// </summary>
        [Column(header: "Total Ephemeral Storage (GiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long TotalEphemeralStorageGiB { get; set; }

        [Column(header: "Allocatable Ephemeral Storage (GiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long AllocatableEphemeralStorageGiB { get; set; }

        [Column(header: "Non-terminated Pods", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long NonTerminatedPods { get; set; }

        [Column(header: "Internal IP", dataType: DataType.String)]
        public string InternalIp { get; set; }

        [Column(header: "External IP", dataType: DataType.String)]
        public string ExternalIp { get; set; }

        [Column(header: "Provider ID", dataType: DataType.String)]
        public string ProviderId { get; set; }

        /// <summary>
        /// CreationTimeStamp is a non-nullable DateTime, so a row whose time is never set shows
        /// DateTime.MinValue.
        /// </summary>
        [Column(header: "Creation Time Stamp", dataType: DataType.String)]
        public DateTime CreationTimeStamp { get; set; }

        [Column(header: "Images No.", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long ImagesNumber { get; set; }

        [Column(header: "Total Images Size (GiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long TotalImagesSizeGiB { get; set; }

        /// <summary>
        /// VolumesAttached and VolumesInUse are separate counts with no check between them. Any
        /// relation between the two numbers depends on how the filler computes each one.
        /// </summary>
        [Column(header: "Volumes Attached No.", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long VolumesAttached { get; set; }

        [Column(header: "Volumes In Use No.", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public long VolumesInUse { get; set; }

        /// <summary>
        /// The five condition flags are plain bools with a default of false. A flag left unset is
        /// therefore indistinguishable from a condition reported as false.
        /// </summary>
        [Column(header: "Node Ready?", dataType: DataType.Boolean)]
        public bool IsNodeReady { get; set; }

        [Column(header: "Disk Pressure?", dataType: DataType.Boolean)]
        public bool HasDiskPressure { get; set; }

        [Column(header: "PID Pressure?", dataType: DataType.Boolean)]
        public bool HasPIDPressure { get; set; }

        [Column(header: "Memory Pressure?", dataType: DataType.Boolean)]
        public bool HasMemoryPressure { get; set; }

        [Column(header: "Network Unavailable?", dataType: DataType.Boolean)]
        public bool HasNetworkUnavailable { get; set; }
    }
}
