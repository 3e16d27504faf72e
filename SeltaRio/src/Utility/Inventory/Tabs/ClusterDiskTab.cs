/*
 * Describes the row shape for a cluster disks sheet and, below it, one for custom attributes of
 * guest VMs. Each class carries an ExcelTab caption, and each public property carries an
 * ExcelCategory caption paired with an OpenXML CellValues type, either String or Number. Apart
 * from one derived capacity figure, the classes only store what a caller assigns.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Cluster Disks")]
    public sealed class ClusterDiskTab
    {
        [ExcelCategory("Server Name(s)", CellValues.String)]
        public string machineName { get; set; }
        [ExcelCategory("Device Name", CellValues.String)]
        public string deviceName { get; set; }
        [ExcelCategory("Capacity (GiB)", CellValues.Number)]
        public long capacityGB { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long freeCapacityGB { get; set; }
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long usedCapacity
        {
            get
            {
                // This value is computed on every read and has no setter, so a caller sets
                // capacityGB and freeCapacityGB instead. With 500 and 120 it gives 380, and it
                // turns negative if free exceeds capacity.
                return this.capacityGB - this.freeCapacityGB;
            }
        }
        [ExcelCategory("Vendor", CellValues.String)]
        public string vendor { get; set; }
        [ExcelCategory("Model", CellValues.String)]
        public string model { get; set; }
        [ExcelCategory("Lun Type", CellValues.String)]
        public string lunType { get; set; }
        [ExcelCategory("SCSI Level", CellValues.Number)]
        public long SCSIlevel { get; set; }
        [ExcelCategory("vStorageSupport", CellValues.String)]
        public string vStorageSupport { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public string dataCenter { get; set; }
    }

    [ExcelTab("Custom Attributes")]
    public sealed class CustomAttributeTab
    {
        [ExcelCategory("Guest VM Name", CellValues.String)]
        public string guestVmName { get; set; }
        [ExcelCategory("Custom Attribute", CellValues.String)]
        public string customAttribute { get; set; }
        [ExcelCategory("Custom Content", CellValues.String)]
        public string customContent { get; set; }
    }
}
