/*
 * Row model for the Volume Snapshots sheet of the inventory report, with one row per snapshot.
 * Each property fills the column named by its Column attribute. The type holds only data.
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
    [Sheet("Volume Snapshots", false, true)]
    public class SheetVolumeSnapshots
    {
        [Column("Volume Snapshot Name", DataType.String)]
        public string VolumeSnapshotName { get; set; }

        [Column("UID", DataType.String)]
        public string Uid { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Name Space", DataType.String)]
        public string NameSpace { get; set; }

        [Column("Volume Snapshot Source", DataType.String)]
        public string VolumeSnapshotSource { get; set; }

        [Column("Class Name", DataType.String)]
        public string ClassName { get; set; }

        [Column("Bound Volume Snapshot Content Name", DataType.String)]
        public string BoundVolumeSnapshotContentName { get; set; }

        /// <summary>
        /// Restore size is held in whole GiB as a long, so it has no fractional part, and it writes
        /// 0 when unset.
        /// </summary>
        [Column("Restore Size (GiB)", DataType.Integer, newStyleIndex: DefaultStyleIndex.nine)]
        public long RestoreSizeGiB { get; set; }

        /// <summary>
        /// Unlike most flags on these sheets, this one is a real bool written as a Boolean cell, so
        /// an unset value shows false.
        /// </summary>
        [Column("Ready to use?", DataType.Boolean)]
        public bool ReadyToUse { get; set; }

        [Column("Creation Timestamp", DataType.String)]
        public DateTime CreationTimestamp { get; set; }
    }
}
