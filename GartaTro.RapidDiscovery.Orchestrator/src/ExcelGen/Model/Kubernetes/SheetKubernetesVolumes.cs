/*
 * Describes one row of the "K8 Volumes" worksheet, listing each volume as mounted in a pod on a
 * node and cluster, with its type and capacity figures in GiB. Unlike the persistent-volume
 * sheets, it has no UID or timestamp columns.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Volumes", false, true)]
    public class SheetKubernetesVolumes
    {
        [Column(Name = "Volume Name")]
        public string VolumeName { get; set; }
        
        [Column(Name = "Pod Name")]
        public string PodName { get; set; }
        
        [Column(Name = "Node Name")]
        public string NodeName { get; set; }
        
        [Column(Name = "Cluster")]
        public string Cluster { get; set; }
        
        [Column(Name = "Volume Type")]
        public string VolumeType { get; set; }
        
        /// <summary>
        /// Each of the three capacity columns uses the Number type with two-decimal styling and
        /// defaults to 0 when unset.
        /// </summary>
        [Column("Total Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.NumberTwoDecimals)]
        public double TotalCapacityGiB { get; set; }
        
        [Column("Available Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.NumberTwoDecimals)]
        public double AvailableCapacityGiB { get; set; }
        
        /// <summary>
        /// Nothing here derives or checks this value against the other two, so Used plus Available
        /// need not equal Total unless the code filling the row ensures it.
        /// </summary>
        [Column("Used Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.NumberTwoDecimals)]
        public double UsedCapacityGiB { get; set; }
    }
}
