/*
 * Declares the row shape of the PV-FLocker worksheet, one row per Flocker persistent volume: the
 * shared persistent volume columns, then the dataset name and dataset UUID, and finally the
 * creation time.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// The sheet title is written PV-FLocker with a capital L, so any lookup of this sheet by name
    /// must use this exact text.
    /// </summary>
    [SheetAttribute("PV-FLocker", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetFlockerPersistentVolume
    {
        [ColumnAttribute("Persistent Volume Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PersistentVolumeName { get; set; }

        [ColumnAttribute("UID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Uid { get; set; }

        [ColumnAttribute("Cluster", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Cluster { get; set; }

        [ColumnAttribute("Access Mode", DataType.String, 0, DefaultStyleIndex.Default)]
        public string AccessMode { get; set; }

        [ColumnAttribute("Volume Mode", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeMode { get; set; }

        [ColumnAttribute("Phase", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Phase { get; set; }

        /// <summary>
        /// As on the other persistent volume sheets, capacity is a long in whole GiB with the
        /// Integer style, which keeps this column consistent across all four volume sheets.
        /// </summary>
        [ColumnAttribute("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long CapacityGiB { get; set; }

        [ColumnAttribute("Storage Class Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string StorageClassName { get; set; }

        [ColumnAttribute("Reclaim Policy", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ReclaimPolicy { get; set; }

        [ColumnAttribute("PVC", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Pvc { get; set; }

        [ColumnAttribute("PVC Name Space", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PvcNameSpace { get; set; }

        [ColumnAttribute("PVC UID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PvcUid { get; set; }

        [ColumnAttribute("Volume Source", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeSource { get; set; }

        /// <summary>
        /// Dataset Name and Dataset UUID are plain strings and are null when unset; nothing here
        /// checks the UUID format.
        /// </summary>
        [ColumnAttribute("Dataset Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string DatasetName { get; set; }

        [ColumnAttribute("Dataset UUID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string DatasetUuid { get; set; }

        /// <summary>
        /// Creation Time is declared last, as on the other persistent volume sheets.
        /// </summary>
        [ColumnAttribute("Creation Time", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CreationTime { get; set; }
    }
}
