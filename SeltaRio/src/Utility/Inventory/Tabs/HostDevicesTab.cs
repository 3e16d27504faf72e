/*
 * Defines the Host Devices sheet row: one storage device on a server, with its capacity figures,
 * vendor and model details, datacenter, vCenter and VM count. Each property carries an
 * ExcelCategory caption and OpenXML cell type.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Host Devices")]
    public sealed class HostDevicesTab
    {
        [ExcelCategory("Server Name(s)", CellValues.String)]
        public String Name { get; set; }
        [ExcelCategory("Device Name", CellValues.String)]
        public String DeviceName { get; set; }
        [ExcelCategory("Device Type", CellValues.String)]
        public String DeviceType { get; set; }
        /// <summary>
        /// The three capacity figures are nullable and independent. An unknown value can stay null,
        /// and used is not derived from total minus free.
        /// </summary>
        [ExcelCategory("Capacity (GiB)", CellValues.Number)]
        public long? TotalLocalCapacity { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long? FreeLocalCapacity { get; set; }
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long? UsedLocalCapacity { get; set; }
        [ExcelCategory("Vendor", CellValues.String)]
        public string Vendor { get; set; }
        [ExcelCategory("Model", CellValues.String)]
        public string Model { get; set; }
        [ExcelCategory("Lun Type", CellValues.String)]
        public string LunType { get; set; }
        [ExcelCategory("SCSI Level", CellValues.Number)]
        public long? ScsiLevel { get; set; }
        [ExcelCategory("vStorageSupport", CellValues.String)]
        public String VStorageSupport { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public String DataCenter { get; set; }
        [ExcelCategory("vCenter", CellValues.String)]
        public string VCenter { get; set; }
        /// <summary>
        /// Unlike the nullable figures above, the VM count is a plain long and reads as 0 if never
        /// set.
        /// </summary>
        [ExcelCategory("VM Count", CellValues.Number)]
        public long GuestVMCount { get; set; }
    }
}
