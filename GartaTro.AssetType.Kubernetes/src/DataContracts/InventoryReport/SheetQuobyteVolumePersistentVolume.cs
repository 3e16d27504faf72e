/*
 * Describes one row of the Quobyte-volume persistent-volume sheet. It carries the same shared
 * persistent-volume columns as the other PV sheets, plus the Quobyte fields Volume ID, Tenant and
 * Volume in place of a filesystem type. The properties are plain settable values with no checks.
 * Unset strings stay null and an unset capacity stays 0, so the filler is responsible for every
 * value the sheet shows.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [Sheet("PV-Quobyte Volume", default, true)]
    [ExcludeFromCodeCoverage]
    public class SheetQuobyteVolumePersistentVolume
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
        /// The value is a long in whole GiB and carries the extra 0 and DefaultStyleIndex.Number
        /// arguments. A caller converting from bytes must divide first, for example 10737418240
        /// bytes gives 10.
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

        /// <summary>
        /// Volume ID, Tenant and Volume are the columns specific to this sheet and sit between
        /// Volume Source and Read Only.
        /// </summary>
        [Column("Volume ID", DataType.String)]
        public string VolumeID { get; set; }

        [Column("Tenant", DataType.String)]
        public string Tenant { get; set; }

        [Column("Volume", DataType.String)]
        public string Volume { get; set; }

        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }

        /// <summary>
        /// The creation time is stored as a string, so the cell holds text in whatever format the
        /// caller produced rather than a date value.
        /// </summary>
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
