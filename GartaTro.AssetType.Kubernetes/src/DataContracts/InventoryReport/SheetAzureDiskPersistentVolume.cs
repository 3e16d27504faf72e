/*
 * Describes one row of the "PV-Azure Disk" worksheet in the Kubernetes inventory report. Each
 * property's Column attribute gives the header text and data type, and the Sheet attribute on the
 * class names the tab. The class only carries data: report-building code sets the properties, and
 * the ExcelGeneration attributes govern output. It shares the common persistent-volume columns
 * with the other sheets and adds caching mode, disk name, disk URI and kind.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// The tab is named "PV-Azure Disk", with the same shouldFormatSheet false and tabColorIsWhite
    /// true flags as the other persistent-volume sheets.
    /// </summary>
    [Sheet("PV-Azure Disk", shouldFormatSheet: false, tabColorIsWhite: true)]
    [ExcludeFromCodeCoverage]
    public class SheetAzureDiskPersistentVolume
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
        /// This is the only numeric column, so it alone passes the 0 and ValueNumberGeneral
        /// arguments. If it is never set, it keeps the long default of 0.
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
        /// Caching Mode, Disk Name, Disk URI and Kind are the Azure Disk–specific columns. All of
        /// them are plain strings.
        /// </summary>
        [Column("Caching Mode", DataType.String)]
        public string CachingMode { get; set; }
        
        /// <summary>
        /// The header text is "Read Only ?", with a space before the question mark. Anything that
        /// matches columns by header must use this exact string.
        /// </summary>
        [Column("Read Only ?", DataType.String)]
        public string ReadOnly { get; set; }
        
        [Column("Disk Name", DataType.String)]
        public string DiskName { get; set; }

        [Column("Disk URI", DataType.String)]
        public string DiskURI { get; set; }
        
        [Column("Kind", DataType.String)]
        public string Kind { get; set; }
        
        [Column("Creation Time", DataType.String)]
        public string CreationTime { get; set; }
    }
}
