/*
 * Defines one row of the volume snapshot contents sheet, using attributes from
 * GartaTro.ExcelGeneration. The Sheet attribute names the sheet. Each public property becomes a
 * column whose header is the first Column argument and whose cell type is the DataType argument.
 * The class holds data only and has no logic, and it is excluded from code coverage.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using GartaTro.ExcelGeneration.Attributes;
    using GartaTro.ExcelGeneration.Generators;
    using GartaTro.ExcelGeneration.Models;

    [Sheet("Volume Snapshots Contents", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetVolumeSnapshotContents
    {
        [Column("Volume Snapshot Content Name", DataType.String)]
        public string VolumeSnapshotContentName { get; set; }

        [Column("UID", DataType.String)]
        public string Uid { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("Ref. Volume Snapshot Name", DataType.String)]
        public string RefVolumeSnapshotName { get; set; }

        [Column("Ref. Volume Snapshot Name Space", DataType.String)]
        public string RefVolumeSnapshotNameSpace { get; set; }

        [Column("Volume Snapshot Class Name", DataType.String)]
        public string VolumeSnapshotClassName { get; set; }

        [Column("Driver", DataType.String)]
        public string Driver { get; set; }

        [Column("Volume Snapshot Content Source", DataType.String)]
        public string VolumeSnapshotContentSource { get; set; }

        /// <summary>
        /// The restore size is held as whole GiB in a long, so any fraction is already gone by the
        /// time the value reaches this column.
        /// </summary>
        [Column("Restore Size (GiB)", DataType.Number, 0, DefaultStyleIndex.DecimalNumber)]
        public long RestoreSizeGiB { get; set; }

        /// <summary>
        /// This is the only column typed as a boolean cell; every other column here is declared as
        /// either a string or a number.
        /// </summary>
        [Column("Ready to use?", DataType.Boolean)]
        public bool ReadyToUse { get; set; }

        [Column("Deletion Policy", DataType.String)]
        public string DeletionPolicy { get; set; }

        [Column("Deletion Grace Period (Sec)", DataType.String)]
        public long DeletionGracePeriodSeconds { get; set; }

        [Column("Snapshot Handle", DataType.String)]
        public string SnapshotHandle { get; set; }

        /// <summary>
        /// Nullable, so a snapshot without a recorded creation time can still be represented in a
        /// row.
        /// </summary>
        [Column("Creation Times", DataType.String)]
        public DateTime? CreationTime { get; set; }
    }
}
