/*
 * Defines one row of the "K8 Nodes" worksheet for each Kubernetes node, with identity, versions,
 * capacity, addresses and health conditions as columns. Each property's header, cell type and
 * format come from its Column attribute; UID, Role, Cluster, OS and Architecture carry no Name, so
 * their header is left to the attribute's default. Units sit in the headers, so values must
 * already be converted.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Nodes", false, true)]
    public class SheetKubernetesNode
    {
        [Column(DataType = DataType.String, Name = "Node Name")]
        public string NodeName { get; set; }

        [Column(DataType = DataType.String)]
        public string UID { get; set; }

        [Column(DataType = DataType.String)]
        public string Role { get; set; }

        [Column(DataType = DataType.String)]
        public string Cluster { get; set; }

        [Column(DataType = DataType.String, Name = "Machine ID")]
        public string MachineId { get; set; }

        [Column(DataType = DataType.String)]
        public string OS { get; set; }

        [Column(DataType = DataType.String, Name = "OS Image")]
        public string OsImage { get; set; }

        [Column(DataType = DataType.String, Name = "System UUID")]
        public string SystemUuid { get; set; }

        [Column(DataType = DataType.String)]
        public string Architecture { get; set; }

        [Column(DataType = DataType.String, Name = "Kublet Version")]
        public string KubletVersion { get; set; }

        [Column(DataType = DataType.String, Name = "KubeProxy Version")]
        public string KubeProxyVersion { get; set; }

        [Column(DataType = DataType.String, Name = "Container RunTime Version")]
        public string ContainerRunTimeVersion { get; set; }

        /// <summary>
        /// The CPU figures are strings under a numeric, four-decimal column, so what reaches the
        /// sheet is whatever text the caller sets.
        /// </summary>
        [Column(DataType = DataType.Number, Name = "Total CPU", CellStyle = DefaultStyleIndex.FourDecimal)]
        public string TotalCpu { get; set; }

        [Column(DataType = DataType.Number, Name = "Allocatable CPU", CellStyle = DefaultStyleIndex.FourDecimal)]
        public string AllocatableCpu { get; set; }

        /// <summary>
        /// Kibibytes: a node with 16 GiB shows 16777216, since 16 × 1024 × 1024 = 16777216.
        /// </summary>
        [Column(DataType = DataType.Number, Name = "TotalMemory (KiB)", CellStyle = DefaultStyleIndex.FourDecimal)]
        public double TotalMemoryKiB { get; set; }

        [Column(DataType = DataType.Number, Name = "Allocatable Memory (KiB)", CellStyle = DefaultStyleIndex.FourDecimal)]
        public double AllocatableMemoryKiB { get; set; }

        /// <summary>
        /// Mebibytes: 100 GiB of storage is 100 × 1024 = 102400.
        /// </summary>
        [Column(DataType = DataType.Number, Name = "Total Ephemeral Storage (MiB)", CellStyle = DefaultStyleIndex.FourDecimal)]
        public double TotalEphemeralStorageMiB { get; set; }

        [Column(DataType = DataType.Number, Name = "Alloctable Ephemeral Storage (MiB)", CellStyle = DefaultStyleIndex.FourDecimal)]
        public double AlloctableEphemeralStorageMiB { get; set; }

        /// <summary>
        /// A whole count that still uses the four-decimal format, as do the image and volume counts
        /// below.
        /// </summary>
        [Column(DataType = DataType.Number, Name = "Non-terminated Pods", CellStyle = DefaultStyleIndex.FourDecimal)]
        public int NonTerminatedPods { get; set; }

        [Column(DataType = DataType.String, Name = "IPV4 Address")]
        public string Ipv4Address { get; set; }

        [Column(DataType = DataType.String, Name = "Internal IP")]
        public string InternalIp { get; set; }

        [Column(DataType = DataType.String, Name = "External IP")]
        public string ExternalIp { get; set; }

        [Column(DataType = DataType.String, Name = "podCIDRs")]
        public string PodCIDRs { get; set; }

        [Column(DataType = DataType.String, Name = "Provider ID")]
        public string ProviderId { get; set; }

        /// <summary>
        /// Nullable, so a node without a known creation time leaves it null.
        /// </summary>
        [Column(DataType = DataType.String, Name = "Creation Time Stamp")]
        public DateTime? CreationTimeStamp { get; set; }

        [Column(DataType = DataType.Number, Name = "Images No.", CellStyle = DefaultStyleIndex.FourDecimal)]
        public int ImagesNumber { get; set; }

        /// <summary>
        /// Gibibytes with two decimals: images totalling 1610612736 bytes come to 1610612736 /
        /// 1073741824 = 1.5, shown as 1.50.
        /// </summary>
        [Column(DataType = DataType.Number, Name = "Total Images Size (GiB)", CellStyle = DefaultStyleIndex.TwoDecimals)]
        public double TotalImagesSizeGiB { get; set; }

        [Column(DataType = DataType.Number, Name = "Volumes Attached No.", CellStyle = DefaultStyleIndex.FourDecimal)]
        public int VolumesAttached { get; set; }

        [Column(DataType = DataType.Number, Name = "Volumes In Use No.", CellStyle = DefaultStyleIndex.FourDecimal)]
        public int VolumesInUse { get; set; }

        /// <summary>
        /// Node condition flags, held as booleans but declared as text columns, like the readiness
        /// flags on the pod sheet.
        /// </summary>
        [Column(DataType = DataType.String, Name = "Node Ready")]
        public bool IsNodeReady { get; set; }

        [Column(DataType = DataType.String, Name = "Disk Pressure")]
        public bool HasDiskPressure { get; set; }

        [Column(DataType = DataType.String, Name = "PID Pressure")]
        public bool HasPidPressure { get; set; }

        [Column(DataType = DataType.String, Name = "Memory Pressure")]
        public bool HasMemoryPressure { get; set; }

        [Column(DataType = DataType.String, Name = "Network Unavailable")]
        public bool IsNetworkUnavailable { get; set; }
    }
}
