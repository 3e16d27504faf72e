/*
 * Describes one row per virtual disk for the VM Disks sheet. Each row repeats the owning VM's
 * identity, power and placement columns next to that disk's path and sizes. The properties only
 * store what a caller assigns, and ExcelCategory gives each one a column caption and OpenXML cell
 * type.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("VM Disks")]
    public class GuestVMDisksTab
    {
        [ExcelCategory("MOB ID", CellValues.String)]
        public String MobID { get; set; }
        [ExcelCategory("VM Name", CellValues.String)]
        public String Name { get; set; }
        [ExcelCategory("Guest Hostname", CellValues.String)]
        public String Hostname { get; set; }
        [ExcelCategory("IsRunning", CellValues.String)]
        public String IsRunning { get; set; }
        [ExcelCategory("Power State", CellValues.String)]
        public String PowerState { get; set; }
        [ExcelCategory("InstanceUUID", CellValues.String)]
        public String InstanceUUID { get; set; }
        [ExcelCategory("Disk", CellValues.String)]
        public String DiskPath { get; set; }
        [ExcelCategory("Capacity (MiB)", CellValues.Number)]
        public long CapacityMB { get; set; }
        /// <summary>
        /// Used and free are separate settable values, not derived from capacity, so a caller fills
        /// all three from one source to keep them adding up.
        /// </summary>
        [ExcelCategory("Used (MiB)", CellValues.Number)]
        public Int64 UsedMB { get; set; }
        [ExcelCategory("Free (MiB)", CellValues.Number)]
        public Int64 FreeMB { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public String DataCenter { get; set; }
        [ExcelCategory("Cluster", CellValues.String)]
        public String Cluster { get; set; }
        [ExcelCategory("vCenter", CellValues.String)]
        public String vCenter { get; set; }
        [ExcelCategory("Host", CellValues.String)]
        public String Host { get; set; }
        [ExcelCategory("VM OS", CellValues.String)]
        public String OS { get; set; }
    }

}
