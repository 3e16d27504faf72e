/*
 * Describes one row of the persistent volume claim worksheet. Each row ties a claim to its
 * namespace, the pod and node that use it, its bound volume and its storage class. The attributes
 * supply the sheet name, header texts and cell data types, and the class has no logic of its own.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using ExcelGeneration.Attributes;
    using ExcelGeneration.Generators;
    using ExcelGeneration.Models;
    using System.Diagnostics.CodeAnalysis;

    [Sheet(sheetName: "Persistant Volume Claims", mergeCellsInHeader: false)]
    [ExcludeFromCodeCoverage]
    public class SheetPersistentVolumeClaims
    {
        [Column(header: "Persistent Volume Claim Name", dataType: DataType.String)]
        public string PersistentVolumeClaimName { get; set; }

        [Column(header: "UID", dataType: DataType.String)]
        public string Uid { get; set; }

        [Column(header: "Cluster", dataType: DataType.String)]
        public string Cluster { get; set; }

        /// <summary>
        /// PodName and NodeName are plain strings with no check against the Pods or Nodes sheets,
        /// so they match those rows only by equal text.
        /// </summary>
        [Column(header: "Pod Name", dataType: DataType.String)]
        public string PodName { get; set; }

        [Column(header: "Node Name", dataType: DataType.String)]
        public string NodeName { get; set; }

        [Column(header: "Name Space", dataType: DataType.String)]
        public string NameSpace { get; set; }

        [Column(header: "Access Mode", dataType: DataType.String)]
        public string AccessMode { get; set; }

        [Column(header: "Phase", dataType: DataType.String)]
        public string Phase { get; set; }

        /// <summary>
        /// CapacityGiB is a long, so a claim of 500 MiB has to be rounded to 0 or 1 GiB before it
        /// is stored.
        /// </summary>
        [Column(header: "Capacity (GiB)", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.NumberThousandSeparatedNoDecimals)]
        public long CapacityGiB { get; set; }

        [Column(header: "Volume Mode", dataType: DataType.String)]
        public string VolumeMode { get; set; }

        /// <summary>
        /// VolumeName is the text that can be matched against the Persistent Volume Name column of
        /// the persistent volume sheet.
        /// </summary>
        [Column(header: "Volume Name", dataType: DataType.String)]
        public string VolumeName { get; set; }

        [Column(header: "Storage Class Name", dataType: DataType.String)]
        public string StorageClassName { get; set; }
    }
}
