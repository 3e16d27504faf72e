/*
 * Describes one row of the "Cluster Disks" spreadsheet: the Sheet attribute names the sheet, and
 * each Column attribute gives a property its header text and cell data type, so filling these
 * properties fills one disk's row.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
    [Sheet("Cluster Disks")]
    public class ClusterDiskRow
    {
        [Column("Server Name(s)", DataType.String)]
        public string MachineName { get; set; }

        [Column("Device Name", DataType.String)]
        public string DeviceName { get; set; }

        [Column("Capacity (GiB)", DataType.Numeric)]
        public long CapacityGiB { get; set; }

        [Column("Free Capacity (GiB)", DataType.Numeric)]
        public long FreeCapacityGiB { get; set; }

        /// <summary>
        /// Derived rather than stored, so it always matches the two properties above; for example
        /// 500 GiB capacity with 120 GiB free gives 380.
        /// </summary>
        [Column("Used Capacity (GiB)", DataType.Numeric)]
        public long UsedCapacity => CapacityGiB - FreeCapacityGiB;

        [Column("Vendor", DataType.String)]
        public string Vendor { get; set; }

        [Column("Model", DataType.String)]
        public string Model { get; set; }

        [Column("Lun Type", DataType.String)]
        public string LunType { get; set; }

        [Column("SCSI Level", DataType.Numeric)]
        public long? ScsiLevel { get; set; }

        [Column("vStorageSupport", DataType.String)]
        public string VStorageSupport { get; set; }

        [Column("Datacenter", DataType.String)]
        public string DataCenter { get; set; }
    }
}
