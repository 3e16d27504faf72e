/*
 * Defines the Host Disks sheet row, one physical disk on a host with its cluster, name, capacity,
 * model, vendor and SSD flag. Each property is tagged with an ExcelCategory caption and cell type.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Host Disks")]
    public class HostDisksTab
    {
        [ExcelCategory("Cluster", CellValues.String)]
        public string Cluster { get; set; }
        [ExcelCategory("Host", CellValues.String)]
        public string Host { get; set; }
        [ExcelCategory("Disk Name", CellValues.String)]
        public string DiskName { get; set; }
        [ExcelCategory("Disk Capacity (MiB)", CellValues.Number)]
        public Int64 DiskCapacityMB { get; set; }
        [ExcelCategory("Disk Model", CellValues.String)]
        public string DiskModel { get; set; }
        [ExcelCategory("Disk Vendor", CellValues.String)]
        public string DiskVendor { get; set; }
        /// <summary>
        /// The SSD flag is text under a String cell type, not a boolean.
        /// </summary>
        [ExcelCategory("SSD", CellValues.String)]
        public string IsSSD { get; set; }
    }
}
