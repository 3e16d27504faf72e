/*
 * Declares the row shape of the PV-Fibre Channel worksheet, one row per Fibre Channel persistent
 * volume: the shared persistent volume columns, followed by filesystem type, read-only flag, LUN,
 * target WWNs and WWIDs.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// The sheet name is kept exactly as written; Excel allows at most 31 characters in a sheet
    /// name, which matters if this one is lengthened.
    /// </summary>
    [SheetAttribute("PV-Fibre Channel", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetFibreChannelPersistentVolume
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
        /// This property is named FsType, while the CSI sheet uses FilesystemType under the same
        /// header, so code copying values between sheets must map the names.
        /// </summary>
        [ColumnAttribute("Filesystem Type", DataType.String, 0, DefaultStyleIndex.Default)]
        public string FsType { get; set; }

        /// <summary>
        /// Read Only is text here, not a bool like the flags on the CSI Drivers sheet, so the
        /// caller decides how true and false are written.
        /// </summary>
        [ColumnAttribute("Read Only", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ReadOnly { get; set; }

        [ColumnAttribute("LUN", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Lun { get; set; }

        /// <summary>
        /// Target WWNs and WWIDs are each a single string, so a list of several values has to be
        /// joined before it is set.
        /// </summary>
        [ColumnAttribute("Target WWNs", DataType.String, 0, DefaultStyleIndex.Default)]
        public string TargetWWNs { get; set; }

        [ColumnAttribute("WWIDs", DataType.String, 0, DefaultStyleIndex.Default)]
        public string WWIDS { get; set; }

        [ColumnAttribute("Creation Time", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CreationTime { get; set; }
    }
}
