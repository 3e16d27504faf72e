/*
 * Describes one row of the "PV-AWS EBS" worksheet in the Kubernetes inventory report. Each public
 * property carries a Column attribute that sets its header text and cell data type, and the
 * class-level Sheet attribute names the tab. The type holds no logic: code that builds the report
 * fills these properties, and the ExcelGeneration attributes control how they are written. Every
 * value is a string except the capacity, which is a long.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// The tab is named "PV-AWS EBS". The flags shouldFormatSheet false and tabColorIsWhite true
    /// are passed by name, and they match those on the other persistent-volume sheets.
    /// </summary>
    [Sheet("PV-AWS EBS", shouldFormatSheet: false, tabColorIsWhite: true)]
    [ExcludeFromCodeCoverage]
    public class SheetAwsEbsPersistentVolume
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
        /// This is the only numeric column, so it alone passes the extra 0 and ValueNumberGeneral
        /// arguments. An unset value stays at the long default of 0 instead of null.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.ValueNumberGeneral)]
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
        /// Partition and Read Only are held as strings, so any formatting of those values is left
        /// to the code that fills them.
        /// </summary>
        [Column("Partition", DataType.String)]
        public string Partition { get; set; }
        
        [Column("Read Only", DataType.String)]
        public string ReadOnly { get; set; }

        /// <summary>
        /// Volume ID and Partition are the columns that set this EBS sheet apart from the shared
        /// persistent-volume fields above.
        /// </summary>
        [Column("Volume ID", DataType.String)]
        public string VolumeId { get; set; }
        
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
