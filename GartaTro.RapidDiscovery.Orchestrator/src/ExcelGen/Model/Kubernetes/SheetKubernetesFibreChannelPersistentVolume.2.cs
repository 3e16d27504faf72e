/*
 * Describes one row of the "K8 PV - Fibre Channel" worksheet, one row per Fibre Channel persistent
 * volume. Each public property becomes a column, and its Column attribute sets the header text
 * and, for the capacity, the number type and style. The class has no behaviour of its own: other
 * code fills its properties and passes the instances to the excel generation library.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Fibre Channel", splitSheets: false)]
    public class SheetKubernetesFibreChannelPersistentVolume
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
        /// The only numeric column in this sheet, typed Number with the two-decimal style index.
        /// The value must already be in GiB, so a 5 GiB volume is set as 5.0 rather than as its
        /// byte count of 5368709120.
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
        [Column(Name = "Filesystem Type")]
        public string FsType { get; set; }
        /// <summary>
        /// Read Only is held as a string rather than a bool, so whatever text the caller assigns is
        /// written unchanged.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        [Column(Name = "LUN")]
        public string Lun { get; set; }
        /// <summary>
        /// Target WWNs and WWIDs are single strings, so a volume with several identifiers needs
        /// them joined into one text before assignment.
        /// </summary>
        [Column(Name = "Target WWNs")]
        public string TargetWWNs { get; set; }
        [Column(Name = "WWIDs")]
        public string WWIDS { get; set; }
        /// <summary>
        /// Nullable, so a volume with no known creation time can stay null instead of taking
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
