/*
 * Describes one row of a persistent volume worksheet. Beyond the name, capacity, phase, access
 * mode and storage class, it records the bound claim and a volume source with its filesystem type
 * and persistent disk ID. All layout comes from the Sheet and Column attributes, and no logic runs
 * in this class.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using ExcelGeneration.Attributes;
    using ExcelGeneration.Generators;
    using ExcelGeneration.Models;
    using System.Diagnostics.CodeAnalysis;

    [Sheet(sheetName: "PV-Photo Persistent Volume", mergeCellsInHeader: false)]
    [ExcludeFromCodeCoverage]
    public class SheetPhotonPersistentVolume
    {
        [Column(header: "Persistent Volume Name", dataType: DataType.String)]
        public string PersistentVolumeName { get; set; }

        [Column(header: "UID", dataType: DataType.String)]
        public string Uid { get; set; }

        [Column(header: "Cluster", dataType: DataType.String)]
        public string Cluster { get; set; }

        [Column(header: "Access Mode", dataType: DataType.String)]
        public string AccessMode { get; set; }

        [Column(header: "Volume Mode", dataType: DataType.String)]
        public string VolumeMode { get; set; }

        [Column(header: "Phase", dataType: DataType.String)]
        public string Phase { get; set; }

        /// <summary>
        /// CapacityGiB is a whole number of GiB held in a long. For example, a 10 GiB volume is
        /// stored as 10, while 2.5 GiB must first be rounded.
        /// </summary>
        [Column(header: "Capacity (GiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long CapacityGiB { get; set; }

        [Column(header: "Storage Class Name", dataType: DataType.String)]
        public string StorageClassName { get; set; }

        [Column(header: "Reclaim Policy", dataType: DataType.String)]
        public string ReclaimPolicy { get; set; }

        /// <summary>
        /// Pvc, PvcNameSpace and PvcUid can be matched against the claim sheet's name, namespace
        /// and UID columns. The UID is the one value that still separates claims whose names repeat
        /// across namespaces.
        /// </summary>
        [Column(header: "PVC", dataType: DataType.String)]
        public string Pvc { get; set; }

        [Column(header: "PVC Name Space", dataType: DataType.String)]
        public string PvcNameSpace { get; set; }

        [Column(header: "PVC UID", dataType: DataType.String)]
        public string PvcUid { get; set; }

        [Column(header: "Volume Source", dataType: DataType.String)]
        public string VolumeSource { get; set; }

        /// <summary>
        /// FsType and PdId are free text with no format enforced here, so empty or null values pass
        /// through as the filler supplies them.
        /// </summary>
        [Column(header: "Filesystem Type", dataType: DataType.String)]
        public string FsType { get; set; }

        [Column(header: "Persistent Disk ID", dataType: DataType.String)]
        public string PdId { get; set; }

        /// <summary>
        /// CreationTime is a string, unlike the DateTime timestamps on the other sheets, so its
        /// text format is fixed entirely by whoever fills the row.
        /// </summary>
        [Column(header: "Creation Time", dataType: DataType.String)]
        public string CreationTime { get; set; }
    }
}
