/*
 * Describes one worksheet of persistent volumes backed by Fibre Channel. Each instance of the
 * class becomes a row, and each attributed property becomes a titled column. The sheet name and
 * the column titles come from the Sheet and Column attributes, so the spreadsheet text can change
 * without renaming any property. The first thirteen columns match the Flex Volume and Flocker
 * sheets in title and declaration order. Only the last few columns, here LUN, target WWNs and
 * WWIDs, belong to this storage type alone.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Fibre Channel", false, true)]
    public class SheetKubernetesFibreChannelPersistentVolume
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
        /// Capacity is the only column here that passes a style index as well as a type, using the
        /// three-decimal style. It uses the positional attribute constructor rather than named
        /// properties.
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
        [Column(Name = "Filesystem Type", DataType = DataType.String)]
        public string FsType { get; set; }
        [Column(Name = "Read Only", DataType = DataType.String)]
        public string ReadOnly { get; set; }
        [Column(Name = "LUN", DataType = DataType.String)]
        public string Lun { get; set; }
        [Column(Name = "Target WWNs", DataType = DataType.String)]
        public string TargetWWNs { get; set; }
        [Column(Name = "WWIDs", DataType = DataType.String)]
        public string WWIDS { get; set; }
        /// <summary>
        /// Creation time is nullable, so a row can be built without it.
        /// </summary>
        [Column(Name = "Creation Time", DataType = DataType.String)]
        public DateTime? CreationTime { get; set; }
    }
}
