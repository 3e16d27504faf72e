/*
 * Describes one row of the "Server Disks" sheet, one disk per row, with text and numeric columns
 * and a used-capacity column computed from the two capacity figures.
 */
using SeltaRio.Helper.Excel;

using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Server Disks")]
    public sealed class ServerDiskTab
    {
        [ExcelCategory("Server Name(s)", CellValues.String)]
        public string machineName { get; set; }
        [ExcelCategory("Device Name", CellValues.String)]
        public string deviceName { get; set; }
        [ExcelCategory("Capacity (GiB)", CellValues.Number)]
        public long capacityGB { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long freeCapacityGB { get; set; }
        /// <summary>
        /// Read-only and recomputed on each read as capacityGB minus freeCapacityGB, e.g. 100 - 35
        /// = 65 GiB; negative if free exceeds capacity.
        /// </summary>
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long usedCapacity => capacityGB - freeCapacityGB;

        [ExcelCategory("Vendor", CellValues.String)]
        public string vendor { get; set; }
        [ExcelCategory("Model", CellValues.String)]
        public string model { get; set; }
        [ExcelCategory("Lun Type", CellValues.String)]
        public string lunType { get; set; }
        /// <summary>
        /// SCSIlevel is a non-nullable long, so an unset level reads as 0.
        /// </summary>
        [ExcelCategory("SCSI Level", CellValues.Number)]
        public long SCSIlevel { get; set; }
        [ExcelCategory("vStorageSupport", CellValues.String)]
        public string vStorageSupport { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public string dataCenter { get; set; }
    }
}
