/*
 * Defines the Host Network Adapters sheet row, one physical NIC per instance. Its cluster, host,
 * name, vendor and device name are text, and its speed is a number.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Host Network Adapters")]
    public class HostNICsTab
    {
        [ExcelCategory("Cluster", CellValues.String)]
        public String Cluster { get; set; }
        [ExcelCategory("Host", CellValues.String)]
        public String Host { get; set; }
        [ExcelCategory("PNIC Name", CellValues.String)]
        public String PnicName { get; set; }
        /// <summary>
        /// An unassigned speed reads as 0.
        /// </summary>
        [ExcelCategory("PNIC Speed (Mb/sec)", CellValues.Number)]
        public Int64 PnicSpeedMb { get; set; }
        [ExcelCategory("PNIC Vendor", CellValues.String)]
        public String PnicVendor { get; set; }
        [ExcelCategory("PNIC Device Name", CellValues.String)]
        public String PnicDeviceName { get; set; }
    }
}
