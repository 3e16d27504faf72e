/*
 * Describes one row of the ScaleIO-volume persistent-volume sheet. It holds the common
 * persistent-volume columns followed by the ScaleIO fields from Gateway through Volume Name. The
 * Sheet and Column attributes supply the sheet name, headers and cell types, and the properties
 * are filled by outside code with no checks. An unset string stays null and an unset capacity
 * stays 0. This class also declares a property named System, which affects name lookup inside the
 * class body.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [Sheet("PV-ScaleIO Volume", default, true)]
    [ExcludeFromCodeCoverage]
    public class SheetScaleIoPersistentVolume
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
        /// Capacity is a whole-GiB long with the extra 0 and DefaultStyleIndex.Number arguments, so
        /// fractional sizes must be rounded or truncated by the caller.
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
        /// Gateway, Protection Domain, Storage Mode, Storage Pool, System and Volume Name are the
        /// ScaleIO-specific columns, all stored as text.
        /// </summary>
        [Column("Gateway", DataType.String)]
        public string Gateway { get; set; }

        [Column("Protection Domain", DataType.String)]
        public string ProtectionDomain { get; set; }

        [Column("Storage Mode", DataType.String)]
        public string StorageMode { get; set; }

        [Column("Storage Pool", DataType.String)]
        public string StoragePool { get; set; }

        /// <summary>
        /// Inside this class the simple name System resolves to this property, not the namespace.
        /// New code here that needs a System type must therefore write global::System or rely on a
        /// using directive.
        /// </summary>
        [Column("System", DataType.String)]
        public string System { get; set; }

        [Column("Volume Name", DataType.String)]
        public string VolumeName { get; set; }

        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }

        /// <summary>
        /// The creation time is kept as a string, so the cell holds text in the caller's format
        /// rather than a date value.
        /// </summary>
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
