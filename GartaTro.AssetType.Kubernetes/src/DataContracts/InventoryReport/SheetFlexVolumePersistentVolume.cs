/*
 * Declares the row shape of the PV-Flex Volume worksheet, one row per Flex Volume persistent
 * volume: the shared persistent volume columns, then the driver, filesystem type and read-only
 * setting.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [SheetAttribute("PV-Flex Volume", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetFlexVolumePersistentVolume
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
        /// Capacity is stored in whole GiB as a long and stays 0 if never set, so an unknown size
        /// and a zero size share one value.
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
        /// This column is headed plainly Driver, while the PV-CSI sheet heads its driver column CSI
        /// Driver.
        /// </summary>
        [ColumnAttribute("Driver", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Driver { get; set; }

        [ColumnAttribute("Filesystem Type", DataType.String, 0, DefaultStyleIndex.Default)]
        public string FsType { get; set; }

        /// <summary>
        /// Read Only is a string rather than a bool, as on the Fibre Channel sheet, so both sheets
        /// show whatever text their callers put in.
        /// </summary>
        [ColumnAttribute("Read Only", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ReadOnly { get; set; }

        /// <summary>
        /// Creation Time is text rather than a date, so it sorts as a string unless callers write
        /// it in a sortable format.
        /// </summary>
        [ColumnAttribute("Creation Time", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CreationTime { get; set; }
    }
}
