/*
 * Describes one row of the iSCSI disk worksheet of the Kubernetes inventory report. It has the
 * shared persistent volume columns followed by iSCSI target details: initiator name, IQN,
 * interface and LUN. The Sheet and Column attributes give the worksheet title and each header and
 * cell type. Unlike the other PV sheets, it ends with Read Only? and has no Creation Time column.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [ExcludeFromCodeCoverage]
    [Sheet("PV-iSCSI Disk", false, true)]
    public class SheetIscsiDiskPersistentVolume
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
        /// The property name FilesystemType differs from the FsType used on the other sheets,
        /// though the header text is the same, so code that fills rows must use this name.
        /// </summary>
        [Column("Filesystem Type", DataType.Text)]
        public string FilesystemType { get; set; }

        [Column("Initiator Name", DataType.Text)]
        public string InitiatorName { get; set; }

        [Column("IQN", DataType.Text)]
        public string IQN { get; set; }

        [Column("iSCSI Interface", DataType.Text)]
        public string iSCSIInterface { get; set; }

        /// <summary>
        /// LUN is held as text, not as a number, so it is written as whatever string is assigned.
        /// </summary>
        [Column("LUN", DataType.Text)]
        public string LUN { get; set; }

        [Column("Read Only?", DataType.Text)]
        public string ReadOnly { get; set; }
    }
}
