/*
 * Describes one row of the "K8 PV - Flex Volume" worksheet, one row per flex-volume persistent
 * volume. Each property becomes a column, with its header text and any number formatting set by
 * its Column attribute. The column layout matches the Fibre Channel sheet up to Volume Source.
 * After that, this sheet adds a Driver column and has no LUN or WWN columns. The class only holds
 * data that other code fills in.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Flex Volume", splitSheets: false)]
    public class SheetKubernetesFlexVolumePersistentVolume
    {
        [Column(Name = "Persistent Volume Name")]
        public string PersistentVolumeName { get; set; }
        [Column(Name = "UID")]
        public string Uid { get; set; }
        [Column(Name = "Cluster")]
        public string Cluster { get; set; }
        [Column(Name = "Access Mode")]
        public string AccessMode { get; set; }
        [Column(Name = "Volume Mode")]
        public string VolumeMode { get; set; }
        [Column(Name = "Phase")]
        public string Phase { get; set; }
        /// <summary>
        /// Typed Number with the two-decimal style index. The value is expected in GiB, so 2.5
        /// stands for a 2.5 GiB volume.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double CapacityGiB { get; set; }
        [Column(Name = "Storage Class Name")]
        public string StorageClassName { get; set; }
        [Column(Name = "Reclaim Policy")]
        public string ReclaimPolicy { get; set; }
        [Column(Name = "PVC")]
        public string Pvc { get; set; }
        [Column(Name = "PVC Name Space")]
        public string PvcNamespace { get; set; }
        [Column(Name = "PVC UID")]
        public string PvcUid { get; set; }
        [Column(Name = "Volume Source")]
        public string VolumeSource { get; set; }
        /// <summary>
        /// Driver is the column that this flex-volume sheet has and the Fibre Channel sheet lacks.
        /// </summary>
        [Column(Name = "Driver")]
        public string Driver { get; set; }
        [Column(Name = "Filesystem Type")]
        public string FsType { get; set; }
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        /// <summary>
        /// Nullable, so an unknown creation time can be left empty rather than set to a default
        /// date.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
