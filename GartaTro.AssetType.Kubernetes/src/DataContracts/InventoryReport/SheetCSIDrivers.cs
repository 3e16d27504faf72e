/*
 * Declares the row shape of the "CSI Drivers" worksheet: each instance is one row, and each
 * attributed property is a column whose header text, data type and style come from its
 * ColumnAttribute. The class holds no logic. Callers fill the properties, and the attributes carry
 * all the sheet metadata.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    /// <summary>
    /// ExcludeFromCodeCoverage keeps this plain property bag out of coverage figures.
    /// </summary>
    [SheetAttribute("CSI Drivers", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetCSIDrivers
    {
        [ColumnAttribute("CSI Driver name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string CsiDriverName { get; set; }

        [ColumnAttribute("CSI Driver UID", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Uid { get; set; }

        [ColumnAttribute("Cluster", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Cluster { get; set; }

        /// <summary>
        /// A bool is false when never set, so in this column an unset value and a real false cannot
        /// be told apart; the same holds for StorageCapacity.
        /// </summary>
        [ColumnAttribute("Attach Required", DataType.Boolean, 0, DefaultStyleIndex.Default)]
        public bool AttachRequired { get; set; }

        [ColumnAttribute("FS Group Policy", DataType.String, 0, DefaultStyleIndex.Default)]
        public string FSGroupPolicy { get; set; }

        [ColumnAttribute("Volume Lifecycle Modes", DataType.String, 0, DefaultStyleIndex.Default)]
        public string VolumeLifecycleModes { get; set; }

        [ColumnAttribute("Storage Capacity", DataType.Boolean, 0, DefaultStyleIndex.Default)]
        public bool StorageCapacity { get; set; }

        /// <summary>
        /// Both size columns are longs with the Integer style and read 0 when unset; values must
        /// already be in GiB, as nothing here converts units.
        /// </summary>
        [ColumnAttribute("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long CapacityGiB { get; set; }

        [ColumnAttribute("Max Volume Size (GiB)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public long MaxVolumeSizeGiB { get; set; }

        [ColumnAttribute("Storage Class Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string StorageClassName { get; set; }
    }
}
