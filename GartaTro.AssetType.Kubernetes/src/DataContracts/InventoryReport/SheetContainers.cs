/*
 * Declares the row shape of the "Containers" worksheet: one row per container, naming its pod,
 * node, host and cluster, its image and pull policy, and its CPU and memory limits and requests.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [SheetAttribute("Containers", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetContainers
    {
        [ColumnAttribute("Container Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ContainerName { get; set; }

        [ColumnAttribute("Pod Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PodName { get; set; }

        [ColumnAttribute("Node Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string NodeName { get; set; }

        [ColumnAttribute("Host Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string HostName { get; set; }

        [ColumnAttribute("Cluster", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Cluster { get; set; }

        [ColumnAttribute("Image", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Image { get; set; }

        [ColumnAttribute("Image Pull Policy", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ImagePullPolicy { get; set; }

        /// <summary>
        /// CPU Limit is an int typed as Number, so it cannot hold fractional CPU values; unlike the
        /// memory columns it keeps the Default style rather than Integer, while CPU Requests is
        /// stored as text.
        /// </summary>
        [ColumnAttribute("CPU Limit", DataType.Number, 0, DefaultStyleIndex.Default)]
        public int CpuLimit { get; set; }

        [ColumnAttribute("CPU Requests", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CpuRequests { get; set; }

        /// <summary>
        /// Memory values are longs in MiB and read 0 when unset, so a container with no limit set
        /// and one limited to 0 look the same.
        /// </summary>
        [ColumnAttribute("Memory Limit (MiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long MemoryLimitMib { get; set; }

        [ColumnAttribute("Memory Requests (MiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long MemoryRequestsMiB { get; set; }
    }
}
