/*
 * Describes the worksheet for persistent volumes stored on Flocker, with one instance per row, one
 * attributed property per column, and the sheet name given by the Sheet attribute. The columns up
 * to Volume Source match the Fibre Channel and Flex Volume sheets in title and order. Changing a
 * shared column on one class leaves the three sheets out of step unless the other two classes
 * change with it.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Flocker", false, true)]
    public class SheetKubernetesFlockerPersistentVolume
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
        /// As on the other two sheets, Capacity alone carries the three-decimal style index.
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
        /// Dataset name and UUID take the place of the filesystem type and read-only columns that
        /// the other two sheets have; this sheet has neither of those.
        /// </summary>
        [Column(Name = "Dataset Name", DataType = DataType.String)]
        public string DatasetName { get; set; }
        [Column(Name = "Dataset UUID", DataType = DataType.String)]
        public string DatasetUuid { get; set; }
        /// <summary>
        /// Creation time stays last, as on the other sheets, and is nullable so a row can be built
        /// without it.
        /// </summary>
        [Column(Name = "Creation Time", DataType = DataType.String)]
        public DateTime? CreationTime { get; set; }
    }
}
