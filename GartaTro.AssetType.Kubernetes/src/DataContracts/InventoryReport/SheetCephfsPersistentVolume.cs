/*
 * Describes one row of the "PV-Cephfs" worksheet in the Kubernetes inventory report. Column
 * attributes give each property its header and data type, and the Sheet attribute names the tab.
 * The class has no behavior: report code sets the values, and the ExcelGeneration attributes
 * determine output. Beyond the shared persistent-volume columns, it adds only a path, and every
 * value is a string except capacity.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// The tab is named "PV-Cephfs", with shouldFormatSheet false and tabColorIsWhite true as on
    /// the other persistent-volume sheets.
    /// </summary>
    [Sheet("PV-Cephfs", shouldFormatSheet: false, tabColorIsWhite: true)]
    [ExcludeFromCodeCoverage]
    public class SheetCephfsPersistentVolume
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
        /// This is the only numeric column, written with the 0 and ValueNumberGeneral arguments. If
        /// never assigned, it remains 0, the long default.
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
        
        /// <summary>
        /// Path is the one column specific to this sheet.
        /// </summary>
        [Column("Path", DataType.String)]
        public string Path { get; set; }
        
        /// <summary>
        /// The header is "Read Only?", with no space before the question mark. Header-based lookups
        /// must use this exact text.
        /// </summary>
        [Column("Read Only?", DataType.String)]
        public string ReadOnly { get; set; }
        
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
