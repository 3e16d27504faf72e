/*
 * Describes one row of the GCE persistent disk worksheet in the Kubernetes inventory report. The
 * Sheet attribute gives the worksheet title, and each Column attribute gives a header and cell
 * type for the property below it. The class has no logic of its own: callers fill the properties,
 * and attributes from the ExcelGeneration library describe how each row is laid out.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// ExcludeFromCodeCoverage keeps this class out of coverage figures, since it holds only
    /// auto-properties.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Sheet("PV-GCE Disk", false, true)]
    public class SheetGceDiskPersistentVolume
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
        /// Capacity is the only column typed as an integer and given a style index. Being a long,
        /// it holds 0 when never set, while the string columns default to null.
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

        [Column("Filesystem Type", DataType.Text)]
        public string FsType { get; set; }

        [Column("Partition", DataType.Text)]
        public string Partition { get; set; }

        [Column("Persistent Disk Name", DataType.Text)]
        public string PersistentDiskName { get; set; }

        /// <summary>
        /// Read-only status is declared as text rather than a boolean, so its wording is up to the
        /// code that fills it.
        /// </summary>
        [Column("Read Only?", DataType.Text)]
        public string ReadOnly { get; set; }
        
        /// <summary>
        /// Creation time is a text column, so its format is set by whoever fills the string, not by
        /// a date style.
        /// </summary>
        [Column("Creation Time", DataType.Text)]
        public string CreationTime { get; set; }
    }
}
