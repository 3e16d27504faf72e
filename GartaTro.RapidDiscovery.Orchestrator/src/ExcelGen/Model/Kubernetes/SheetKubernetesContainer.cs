/*
 * Defines one row of the "K8 Containers" worksheet, one instance per container. The Sheet and
 * Column attributes give each property its header, cell type and number format. The Pod Name, Node
 * Name, Host Name and Cluster columns repeat headers used on the pod and node sheets.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Containers", false, true)]
    public class SheetKubernetesContainer
    {
        [Column(DataType =  DataType.String, Name = "Container Name")]
        public string ContainerName { get; set; }

        [Column(DataType = DataType.String, Name = "Pod Name")]
        public string PodName { get; set; }

        [Column(DataType = DataType.String, Name = "Node Name")]
        public string NodeName { get; set; }

        [Column(DataType = DataType.String, Name = "Host Name")]
        public string HostName { get; set; }

        [Column(DataType = DataType.String, Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(DataType = DataType.String, Name = "Image")]
        public string Image { get; set; }

        [Column(DataType = DataType.String, Name = "Image Pull Policy")]
        public string ImagePullPolicy { get; set; }

        /// <summary>
        /// In cores, with its fraction (half a core is 0.5), as the four-decimal format shows.
        /// </summary>
        [Column(Name = "CPU Limit", DataType = DataType.Number, CellStyle = DefaultStyleIndex.FourDecimal)]
        public double CpuLimit { get; set; }

        /// <summary>
        /// Kept as text, unlike the numeric CPU Limit, so the value appears exactly as the caller
        /// supplies it.
        /// </summary>
        [Column(DataType = DataType.String, Name = "CPU Requests")]
        public string CpuRequests { get; set; }

        /// <summary>
        /// The caller converts to mebibytes first: 536870912 bytes divided by 1048576 gives 512,
        /// shown as 512.0000.
        /// </summary>
        [Column(Name = "Memory Limit (MiB)", DataType = DataType.Number, CellStyle = DefaultStyleIndex.FourDecimal)]
        public double MemoryLimitMib { get; set; }

        [Column(Name = "Memory Requests (MiB)", DataType = DataType.Number, CellStyle = DefaultStyleIndex.FourDecimal)]
        public double MemoryRequestsMiB { get; set; }
    }
}
