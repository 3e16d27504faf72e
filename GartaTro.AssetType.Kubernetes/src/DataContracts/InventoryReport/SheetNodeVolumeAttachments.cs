/*
 * Describes one row of the "Node Volume Attachments" worksheet. The Sheet attribute names the
 * sheet and turns header merging off. Each property's Column attribute gives its header text and
 * cell data type.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using ExcelGeneration.Attributes;
    using ExcelGeneration.Models;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Holds no logic, only values set by whoever fills the row; ExcludeFromCodeCoverage keeps it
    /// out of coverage measurements.
    /// </summary>
    [Sheet(sheetName: "Node Volume Attachments", mergeCellsInHeader: false)]
    [ExcludeFromCodeCoverage]
    public class SheetNodeVolumeAttachments
    {
        [Column(header: "Volume Attachment Name", dataType: DataType.String)]
        public string VolumeAttachmentName { get; set; }

        [Column(header: "UID", dataType: DataType.String)]
        public string UID { get; set; }

        [Column(header: "Node Name", dataType: DataType.String)]
        public string NodeName { get; set; }

        [Column(header: "Cluster", dataType: DataType.String)]
        public string Cluster { get; set; }

        /// <summary>
        /// IsAttached is a plain bool, so a row that never sets it reports false.
        /// </summary>
        [Column(header: "Attached?", dataType: DataType.Boolean)]
        public bool IsAttached { get; set; }

        [Column(header: "Attacher", dataType: DataType.String)]
        public string Attacher { get; set; }

        [Column(header: "Source", dataType: DataType.String)]
        public string Source { get; set; }

        [Column(header: "Creation Time Stamp", dataType: DataType.String)]
        public DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// DeletionTimeStamp is a non-nullable DateTime, so an object with no deletion time still
        /// carries DateTime.MinValue unless a value is assigned. Likewise, an unset grace period
        /// reads 0.
        /// </summary>
        [Column(header: "Deletion Time Stamp", dataType: DataType.String)]
        public DateTime DeletionTimeStamp { get; set; }

        [Column(header: "Deletion Grace Period (sec)", dataType: DataType.String)]
        public int DeletionGracePeriodSeconds { get; set; }
    }
}
