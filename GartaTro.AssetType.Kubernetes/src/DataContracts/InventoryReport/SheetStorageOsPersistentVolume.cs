/*
 * Row model for the PV-Storage OS Volume sheet of the inventory report. It holds persistent
 * volumes backed by a Storage OS volume source, one row per volume, with each property filling the
 * column named by its Column attribute. It shares most columns with the vSphere volume sheet, but
 * adds the Storage OS volume name, namespace and read-only flag in place of a volume path.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// Coverage tools skip this type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Sheet("PV-Storage OS Volume", false, true)]
    public class SheetStorageOsPersistentVolume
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
        /// Holds whole GiB only, so any fraction must be dropped or rounded before assignment. It
        /// uses a different style index from the default, as does the capacity column on the
        /// vSphere sheet.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Integer, newStyleIndex: DefaultStyleIndex.nine)]
        public long CapacityGiB { get; set; }

        [Column("Storage Class Name", DataType.String)]
        public string StorageClassName { get; set; }

        [Column("Reclaim Policy", DataType.String)]
        public string ReclaimPolicy { get; set; }

        /// <summary>
        /// Claim name, namespace and UID together identify the claim bound to this volume; all
        /// three stay null when the volume is unbound.
        /// </summary>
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
        /// Volume name and namespace are those of the Storage OS volume source, not of the
        /// persistent volume itself.
        /// </summary>
        [Column("Volume Name", DataType.String)]
        public string VolumeName { get; set; }

        [Column("Volume Namespace", DataType.String)]
        public string VolumeNamespace { get; set; }

        /// <summary>
        /// Read-only is kept as text, so an unset value leaves the cell empty rather than showing
        /// false.
        /// </summary>
        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }

        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
