/*
 * Describes one row of the Glusterfs worksheet in the Kubernetes persistent volume inventory. It
 * shares the common volume columns (name, UID, cluster, modes, phase, capacity, storage class,
 * reclaim policy and bound claim) with the other PV sheets and adds a Path column. Attributes
 * supply the sheet title and each header and cell type, and the class itself holds only settable
 * properties.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [ExcludeFromCodeCoverage]
    [Sheet("PV-Glusterfs Volume", false, true)]
    public class SheetGlusterfsPersistentVolume
    {
        [Column("Persistent Volume Name", DataType.Text)]
        public string PersistentVolumeName { get; set; }

        [Column("UID", DataType.Text)]
        public string Uid { get; set; }

        [Column("Cluster", DataType.Text)] 
        public string Cluster { get; set; }

        [Column("Access Mode", DataType.Text)]
        public string AccessMode { get; set; }

        [Column("Volume Mode", DataType.Text)]
        public string VolumeMode { get; set; }

        [Column("Phase", DataType.Text)]
        public string Phase { get; set; }

        /// <summary>
        /// Capacity in GiB is typed as an integer with a style index, while every other column here
        /// is text. The long defaults to 0 if never set.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Integer, 0, DefaultStyleIndex.Integer)]
        public long CapacityGiB { get; set; }

        [Column("Storage Class Name", DataType.Text)]
        public string StorageClassName { get; set; }

        [Column("Reclaim Policy", DataType.Text)]
        public string ReclaimPolicy { get; set; }

        [Column("PVC", DataType.Text)]
        public string Pvc { get; set; }

        [Column("PVC Name Space", DataType.Text)]
        public string PvcNameSpace { get; set; }

        [Column("PVC UID", DataType.Text)]
        public string PvcUid { get; set; }

        [Column("Volume Source", DataType.Text)]
        public string VolumeSource { get; set; }

        /// <summary>
        /// Path is the only Glusterfs-specific column. Unlike the GCE sheet, this sheet has no
        /// filesystem type or partition columns.
        /// </summary>
        [Column("Path", DataType.Text)]
        public string Path { get; set; }

        [Column("Read Only?", DataType.Text)]
        public string ReadOnly { get; set; }
        
        [Column("Creation Time", DataType.Text)]
        public string CreationTime { get; set; }
    }
}
