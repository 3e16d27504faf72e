/*
 * Describes one row of the RBD-volume persistent-volume sheet. It shares the common
 * persistent-volume columns and adds Filesystem Type, Image and Pool for the RBD source. As with
 * the sibling sheet classes, the Sheet and Column attributes carry all layout information and the
 * properties are set by outside code without validation. An unset string stays null and an unset
 * capacity stays 0.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [Sheet("PV-RBD Volume", default, true)]
    [ExcludeFromCodeCoverage]
    public class SheetRbdVolumePersistentVolume
    {
        [Column("Persistent Volume Name", DataType.String)]
        public string PersistentVolumeName { get; set; }

        [Column("UID", DataType.String)]
        public string Uid { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Access Mode", DataType.String)]
        public string AccessMode { get; set; }

        [Column("Volume Mode", DataType.String)]
        public string VolumeMode { get; set; }

        [Column("Phase", DataType.String)]
        public string Phase { get; set; }

        /// <summary>
        /// Capacity is held as a whole number of GiB in a long and carries the numeric style
        /// arguments that the text columns lack.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Integer, 0, DefaultStyleIndex.Number)]
        public long CapacityGiB { get; set; }

        [Column("Storage Class Name", DataType.String)]
        public string StorageClassName { get; set; }

        [Column("Reclaim Policy", DataType.String)]
        public string ReclaimPolicy { get; set; }

        [Column("PVC", DataType.String)]
        public string Pvc { get; set; }

        [Column("PVC Name Space", DataType.String)]
        public string PvcNameSpace { get; set; }

        [Column("PVC UID", DataType.String)]
        public string PvcUid { get; set; }

        [Column("Volume Source", DataType.String)]
        public string VolumeSource { get; set; }

        [Column("Filesystem Type", DataType.String)]
        public string FsType { get; set; }

        /// <summary>
        /// Image and Pool are specific to this RBD sheet and are plain strings copied from the
        /// volume source.
        /// </summary>
        [Column("Image", DataType.String)]
        public string Image { get; set; }

        [Column("Pool", DataType.String)]
        public string Pool { get; set; }

        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }

        /// <summary>
        /// The creation time is kept as a string, so the sheet shows text in whatever format the
        /// caller chose, not a date cell.
        /// </summary>
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
