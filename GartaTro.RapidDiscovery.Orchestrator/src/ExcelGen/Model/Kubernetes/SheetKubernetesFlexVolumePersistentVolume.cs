/*
 * Describes the worksheet for persistent volumes that use Flex Volume storage. Each instance
 * becomes one row and each attributed property one column, with titles taken from the Column
 * attributes rather than the property names. It repeats the shared persistent volume columns of
 * the Fibre Channel and Flocker sheets, with the same titles and order, and differs only in the
 * storage detail it adds. Keeping the shared columns aligned lets the three sheets be read side by
 * side.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Flex Volume", false, true)]
    public class SheetKubernetesFlexVolumePersistentVolume
    {
        [Column(Name = "Persistent Volume Name", DataType = DataType.String)]
        public string PersistentVolumeName { get; set; }
        [Column(Name = "UID", DataType = DataType.String)]
        public string Uid { get; set; }
        [Column(Name = "Cluster", DataType = DataType.String)]
        public string Cluster { get; set; }
        [Column(Name = "Access Mode", DataType = DataType.String)]
        public string AccessMode { get; set; }
        [Column(Name = "Volume Mode", DataType = DataType.String)]
        public string VolumeMode { get; set; }
        [Column(Name = "Phase", DataType = DataType.String)]
        public string Phase { get; set; }
        /// <summary>
        /// Only Capacity sets a style index, the three-decimal one.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Integer, DefaultStyleIndex.Csv_Decimal_3DP)]
        public double CapacityGiB { get; set; }
        [Column(Name = "Storage Class Name", DataType = DataType.String)]
        public string StorageClassName { get; set; }
        [Column(Name = "Reclaim Policy", DataType = DataType.String)]
        public string ReclaimPolicy { get; set; }
        [Column(Name = "PVC", DataType = DataType.String)]
        public string Pvc { get; set; }
        [Column(Name = "PVC Name Space", DataType = DataType.String)]
        public string PvcNamespace { get; set; }
        [Column(Name = "PVC UID", DataType = DataType.String)]
        public string PvcUid { get; set; }
        [Column(Name = "Volume Source", DataType = DataType.String)]
        public string VolumeSource { get; set; }
        /// <summary>
        /// Driver is the only column unique to this sheet. It sits after Volume Source and before
        /// the filesystem type and read-only columns.
        /// </summary>
        [Column(Name = "Driver", DataType = DataType.String)]
        public string Driver { get; set; }
        [Column(Name = "Filesystem Type", DataType = DataType.String)]
        public string FsType { get; set; }
        [Column(Name = "Read Only", DataType = DataType.String)]
        public string ReadOnly { get; set; }
        [Column(Name = "Creation Time", DataType = DataType.String)]
        public DateTime? CreationTime { get; set; }
    }
}
