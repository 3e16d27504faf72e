/*
 * Row model for the Storage Classes sheet of the inventory report. Each property fills one column
 * named by its Column attribute, and one row stands for one storage class in one cluster. The type
 * holds only data.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// Coverage tools skip this type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Sheet("Storage Classes", false, true)]
    public class SheetStorageClasses
    {
        [Column("Storage Class Name", DataType.String)]
        public string StorageClassName { get; set; }

        [Column("UID", DataType.String)]
        public string Uid { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Filesystem Type", DataType.String)]
        public string FilesystemType { get; set; }

        [Column("Array ID", DataType.String)]
        public string ArrayID { get; set; }

        [Column("Provisioner", DataType.String)]
        public string Provisioner { get; set; }

        /// <summary>
        /// Held as text rather than a bool, so a value that is never set stays null and leaves the
        /// cell empty instead of writing false.
        /// </summary>
        [Column("Allow Volume Expansion", DataType.String)]
        public string AllowVolumeExpansion { get; set; }

        [Column("Reclaim Policy", DataType.String)]
        public string ReclaimPolicy { get; set; }

        [Column("Volume Binding Mode", DataType.String)]
        public string VolumeBindingMode { get; set; }

        [Column("Creation Timestamp", DataType.String)]
        public DateTime CreationTimestamp { get; set; }
    }
}
