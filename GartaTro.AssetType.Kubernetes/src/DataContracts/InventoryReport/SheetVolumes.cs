/*
 * Row model for the Volumes sheet, where each row ties one volume to the pod and node that use it,
 * within a given cluster.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [ExcludeFromCodeCoverage]
    [Sheet("Volumes", false, true)]
    public class SheetVolumes
    {
        [Column("Volume Name", DataType.String)]
        public string VolumeName { get; set; }

        [Column("Pod Name", DataType.String)]
        public string PodName { get; set; }

        [Column("Node Name", DataType.String)]
        public string NodeName { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        /// <summary>
        /// Volume type is free text here; no set of allowed values is enforced.
        /// </summary>
        [Column("Volume Type", DataType.String)]
        public string VolumeType { get; set; }
    }
}
