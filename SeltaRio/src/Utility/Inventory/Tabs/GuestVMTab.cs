/*
 * Defines the row for the VMs sheet, one instance per guest VM. It covers identity, power state,
 * sizing, memory, disk usage, placement and up to four guest addresses. Each property carries an
 * ExcelCategory caption and OpenXML cell type, and all but one simply store what a caller assigns.
 * The exception is the occupancy percentage, which is computed on read from two disk-usage
 * properties, so those must be set before it is read.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("VMs")]
    public class GuestVMTab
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
        [ExcelCategory("VM OS", CellValues.String)]
        public String OS { get; set; }
        /// <summary>
        /// The counts are plain ints, so an unset one reads as 0 in its Number column.
        /// </summary>
        [ExcelCategory("Disks", CellValues.Number)]
        public int VirtualDiskCount { get; set; }
        [ExcelCategory("NICs", CellValues.Number)]
        public int NicCount { get; set; }
        [ExcelCategory("Virtual CPU", CellValues.Number)]
        public int CPUCount { get; set; }
        /// <summary>
        /// The same three memory figures appear twice, once under KiB captions and once under byte
        /// captions. Each of the six is set independently.
        /// </summary>
        [ExcelCategory("Provisioned Memory (KiB)", CellValues.Number)]
        public Int64 MemoryMB { get; set; }
        [ExcelCategory("Used Memory (active) (KiB)", CellValues.Number)]
        public Int64 MemoryUsedMB { get; set; }
        [ExcelCategory("Consumed Memory (KiB)", CellValues.Number)]
        public Int64 ConsumedMemMB { get; set; }
        [ExcelCategory("Provisioned Memory (Bytes)", CellValues.Number)]
        public Int64 MemoryProvisionedBytes { get; set; }
        [ExcelCategory("Used Memory (active) (Bytes)", CellValues.Number)]
        public Int64 MemoryUsedBytes { get; set; }
        [ExcelCategory("Consumed Memory (Bytes)", CellValues.Number)]
        public Int64 ConsumedMemBytes { get; set; }
        [ExcelCategory("Guest VM Disk Capacity (MiB)", CellValues.Number)]
        public Int64 GuestDiskCapMB { get; set; }
        [ExcelCategory("Guest VM Disk Used (MiB)", CellValues.Number)]
        public Int64 GuestDiskUsedMB { get; set; }
        [ExcelCategory("Guest VM % Occupancy", CellValues.Number)]
        public double GuestVmPercentageOccupancy
        {
            get
            {
                // The guard returns 0 when the virtual disk used figure is 0 or negative. Without
                // it, the double division would give Infinity or NaN instead of throwing.
                if (this.DiskUsedMB > 0)
                {
                    // The multiplication by 100 runs in Int64 before conversion, and the result is
                    // then rounded to two places. For 500 guest used and 2000 virtual disk used,
                    // 50000 / 2000.0 gives 25. The value is not clamped, so a guest figure above
                    // the disk figure exceeds 100.
                    return Math.Round((this.GuestDiskUsedMB * 100) / Convert.ToDouble(this.DiskUsedMB), 2);
                }
                else
                    return 0;
            }
        }
        [ExcelCategory("Virtual Disk Size (MiB)", CellValues.Number)]
        public Int64 DiskSizeMB { get; set; }
        [ExcelCategory("Virtual Disk Used (MiB)", CellValues.Number)]
        public Int64 DiskUsedMB { get; set; }
        [ExcelCategory("EvteTo Tools Version", CellValues.String)]
        public String VMWwareTools { get; set; }
        [ExcelCategory("Connection State", CellValues.String)]
        public String ConnectionState { get; set; }
        /// <summary>
        /// Template, like IsRunning, is carried as text under a String cell type rather than as a
        /// boolean.
        /// </summary>
        [ExcelCategory("Template", CellValues.String)]
        public String IsTemplate { get; set; }
        [ExcelCategory("Unshared (MiB)", CellValues.Number)]
        public Int64 UnSharedCapMB { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public String DataCenter { get; set; }
        [ExcelCategory("vCenter", CellValues.String)]
        public String vCenter { get; set; }
        [ExcelCategory("Cluster", CellValues.String)]
        public String Cluster { get; set; }
        [ExcelCategory("UUID", CellValues.String)]
        public String Uuid { get; set; }
        [ExcelCategory("InstanceUUID", CellValues.String)]
        public String InstanceUUID { get; set; }
        [ExcelCategory("Datastore", CellValues.String)]
        public String DataStore { get; set; }
        [ExcelCategory("Host", CellValues.String)]
        public String Host { get; set; }
        /// <summary>
        /// There are four fixed address slots, and an address beyond the fourth has nowhere to go
        /// in this row.
        /// </summary>
        [ExcelCategory("Guest IP1", CellValues.String)]
        public String NicIpAddress1 { get; set; }
        [ExcelCategory("Guest IP2", CellValues.String)]
        public String NicIpAddress2 { get; set; }
        [ExcelCategory("Guest IP3", CellValues.String)]
        public String NicIpAddress3 { get; set; }
        [ExcelCategory("Guest IP4", CellValues.String)]
        public String NicIpAddress4 { get; set; }
        [ExcelCategory("Boot Time", CellValues.String)]
        public String BootTime { get; set; }
        [ExcelCategory("Date Provisioned", CellValues.String)]
        public String DateProvisioned { get; set; }
        [ExcelCategory("Image Backup", CellValues.String)]
        public String ImageBackup { get; set; }
    }

}
