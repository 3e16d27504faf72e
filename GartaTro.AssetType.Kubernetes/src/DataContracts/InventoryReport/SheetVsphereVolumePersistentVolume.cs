/*
 * Row model for the PV-vSphere Volume sheet of the inventory report. It holds persistent volumes
 * backed by a vSphere volume source, one row per volume, with each property filling the column
 * named by its Column attribute. Its columns match the Storage OS sheet up to the filesystem type,
 * then add the volume path.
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
    [Sheet("PV-vSphere Volume", false, true)]
    public class SheetVsphereVolumePersistentVolume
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
        /// Holds whole GiB only, and uses the same non-default style index as the Storage OS
        /// capacity column.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Integer, newStyleIndex: DefaultStyleIndex.nine)]
        public long CapacityGiB { get; set; }

        [Column("Storage Class Name", DataType.String)]
        public string StorageClassName { get; set; }

        [Column("Reclaim Policy", DataType.String)]
        public string ReclaimPolicy { get; set; }

        /// <summary>
        /// Claim name, namespace and UID stay null when no claim is bound to the volume.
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
        public string FilesystemType { get; set; }

        /// <summary>
        /// Path of the vSphere volume source, taken as given and written without parsing.
        /// </summary>
        [Column("Volume Path", DataType.String)]
        public string VolumePath { get; set; }

        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
