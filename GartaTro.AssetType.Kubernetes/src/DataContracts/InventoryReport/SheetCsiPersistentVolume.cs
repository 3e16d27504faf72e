/*
 * Declares the row shape of the PV-CSI worksheet, one row per CSI-backed persistent volume. Its
 * first thirteen columns, from Persistent Volume Name to Volume Source, match those of the Fibre
 * Channel, Flex Volume and Flocker sheets in this folder, so a change to that shared block should
 * be made in all four. The CSI-specific columns follow, and Creation Time is declared last on each
 * of these sheets.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// One worksheet named "PV-CSI" is built from these properties. Each property becomes one
    /// column, headed by the first argument of its ColumnAttribute. The two boolean arguments are
    /// SheetAttribute's hideHeaders and enableAutosizeColumns.
    /// </summary>
    [SheetAttribute("PV-CSI", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetCsiPersistentVolume
    {
        [ColumnAttribute("Persistent Volume Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PersistentVolumeName { get; set; }

        [ColumnAttribute("UID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Uid { get; set; }

        [ColumnAttribute("Cluster", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Cluster { get; set; }

        /// <summary>
        /// Access Mode is a single string, so a volume with several access modes needs them joined
        /// into one value by whoever fills the row.
        /// </summary>
        [ColumnAttribute("Access Mode", DataType.String, 0, DefaultStyleIndex.Default)]
        public string AccessMode { get; set; }

        [ColumnAttribute("Volume Mode", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeMode { get; set; }

        [ColumnAttribute("Phase", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Phase { get; set; }

        /// <summary>
        /// Capacity is a whole number of GiB held in a long; any fractional part must be dropped or
        /// rounded before it is set, and an unset value stays 0.
        /// </summary>
        [ColumnAttribute("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long CapacityGiB { get; set; }

        [ColumnAttribute("Storage Class Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string StorageClassName { get; set; }

        [ColumnAttribute("Reclaim Policy", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ReclaimPolicy { get; set; }

        /// <summary>
        /// The three PVC columns stay null for a row whose caller sets no claim.
        /// </summary>
        [ColumnAttribute("PVC", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Pvc { get; set; }

        [ColumnAttribute("PVC Name Space", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PvcNameSpace { get; set; }

        [ColumnAttribute("PVC UID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string PvcUid { get; set; }

        [ColumnAttribute("Volume Source", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeSource { get; set; }

        [ColumnAttribute("CSI Driver", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CsiDriver { get; set; }

        [ColumnAttribute("Filesystem Type", DataType.String, 0, DefaultStyleIndex.Default)]
        public string FilesystemType { get; set; }

        [ColumnAttribute("Protocol", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Protocol { get; set; }

        [ColumnAttribute("Array ID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string ArrayId { get; set; }

        [ColumnAttribute("Volume Group", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeGroup { get; set; }

        [ColumnAttribute("Volume Handle", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeHandle { get; set; }

        /// <summary>
        /// Creation Time is kept as a string, so its format is whatever the caller writes, and the
        /// cell is typed as text rather than as a date.
        /// </summary>
        [ColumnAttribute("Creation Time", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CreationTime { get; set; }
    }
}
