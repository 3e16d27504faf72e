/*
 * Describes one row of the Portworx-volume persistent-volume sheet of the Kubernetes inventory
 * workbook. The Sheet attribute names the sheet, and each Column attribute pairs a header text
 * with a cell data type for the property below it. The class holds no logic: other code fills the
 * properties and the ExcelGeneration attributes drive how each value lands in the sheet.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [Sheet("PV-Portworx Volume", default, true)]
    [ExcludeFromCodeCoverage]
    public class SheetPortworxVolumePersistentVolume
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
        /// This is the only column given two more arguments, 0 and DefaultStyleIndex.Number. The
        /// value is a whole long, so any fraction of a GiB is lost before it is set.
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

        [Column("Volume ID", DataType.String)]
        public string VolumeID { get; set; }

        /// <summary>
        /// The value is text rather than a bool, so the cell shows whatever string the caller
        /// assigns, and an unset value stays null.
        /// </summary>
        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }

        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
