/*
 * Models one row of the "K8 Volume Snapshots" worksheet, with one object per volume snapshot per
 * cluster and namespace. It links a snapshot to its source, its class and the snapshot content
 * bound to it, and it records restore size and readiness.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Volume Snapshots", false, true)]
    public class SheetKubernetesVolumeSnapshots
    {
        [Column(Name = "Volume Snapshot Name")]
        public string VolumeSnapshotName { get; set; }
        
        [Column(Name = "UID")]
        public string Uid { get; set; }
        
        [Column(Name = "Cluster")]
        public string Cluster { get; set; }
        
        [Column(Name = "Name Space")]
        public string NameSpace { get; set; }
        
        [Column(Name = "Volume Snapshot Source")]
        public string VolumeSnapshotSource { get; set; }
        
        [Column(Name = "Class Name")]
        public string ClassName { get; set; }
        
        [Column(Name = "Bound Volume Snapshot Content Name")]
        public string BoundVolumeSnapshotContentName { get; set; }
        
        /// <summary>
        /// This is the restore size in GiB, written as a two-decimal number. It reads 0 when the
        /// snapshot reports no size.
        /// </summary>
        [Column("Restore Size (GiB)", DataType.Number, 0, DefaultStyleIndex.NumberTwoDecimals)]
        public double RestoreSizeGiB { get; set; }
        
        /// <summary>
        /// This is the one bool column in these sheets, so an unset value shows as false rather
        /// than empty.
        /// </summary>
        [Column(Name = "Ready to use")]
        public bool ReadyToUse { get; set; }
        
        /// <summary>
        /// This is nullable, so a snapshot without a timestamp leaves the cell blank.
        /// </summary>
        [Column(Name = "Creation Timestamp")]
        public System.DateTime? CreationTimestamp { get; set; }
    }
}
