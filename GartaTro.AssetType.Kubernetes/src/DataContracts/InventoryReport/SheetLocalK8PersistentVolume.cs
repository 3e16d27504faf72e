/*
 * Describes one row of the local persistent volume worksheet in the Kubernetes inventory report:
 * the shared volume columns plus the filesystem type and host path. The Sheet attribute names the
 * worksheet, and each Column attribute names a header and its cell type. Values come entirely from
 * whoever sets the properties.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [ExcludeFromCodeCoverage]
    [Sheet("PV-Local", false, true)]
    public class SheetLocalK8PersistentVolume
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
        /// Capacity alone is an integer column with a style index. Being a long, it reads 0 when
        /// not set.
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
        /// The header text here is FileSystem Type, with a capital S, while the other PV sheets use
        /// Filesystem Type. This sheet also has no Read Only? column.
        /// </summary>
        [Column("FileSystem Type", DataType.Text)]
        public string FsType { get; set; }

        [Column("Path", DataType.Text)]
        public string Path { get; set; }
        
        [Column("Creation Time", DataType.Text)]
        public string CreationTime { get; set; }
    }
}
