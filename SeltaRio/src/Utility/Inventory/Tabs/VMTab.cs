/*
 * Describes one row of the "VMs" sheet, one guest virtual machine per row, with identity, power,
 * CPU, memory, disk, placement and network columns; unlike the server tabs it has no derived
 * properties, so every value must be set by the code filling it.
 */
using SeltaRio.Helper.Excel;

using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("VMs")]
    public sealed class VMTab
    {
        [ExcelCategory("Guest VM Name", CellValues.String)]
        public string guestVmName { get; set; }
        [ExcelCategory("Guest Hostname", CellValues.String)]
        public string guestHostname { get; set; }
        /// <summary>
        /// isRunning is text rather than bool, kept beside a separate Power State column.
        /// </summary>
        [ExcelCategory("IsRunning", CellValues.String)]
        public string isRunning { get; set; }
        [ExcelCategory("Power State", CellValues.String)]
        public string PowerState { get; set; }
        [ExcelCategory("UUID", CellValues.String)]
        public string Uuid { get; set; }
        [ExcelCategory("InstanceUUID", CellValues.String)]
        public string InstanceUuid { get; set; }
        [ExcelCategory("Guest VM OS", CellValues.String)]
        public string guestVmOs { get; set; }
        [ExcelCategory("Virtual CPU", CellValues.Number)]
        public long virtualCpu { get; set; }
        /// <summary>
        /// Going by their headings, the memory columns are in bytes while the disk columns below
        /// are in MiB; nothing here converts between them.
        /// </summary>
        [ExcelCategory("Provisioned Memory (Bytes)", CellValues.Number)]
        public long provisionedMemoryB { get; set; }
        [ExcelCategory("Used Memory (active) (Bytes)", CellValues.Number)]
        public long usedMemoryB { get; set; }
        [ExcelCategory("Consumed Memory (Bytes)", CellValues.Number)]
        public long consumedMemoryB { get; set; }
        [ExcelCategory("Guest VM Disk Capacity (MiB)", CellValues.Number)]
        public long guestVmDiskCapacityMB { get; set; }
        [ExcelCategory("Guest VM Disk Used (MiB)", CellValues.Number)]
        public long guestVmDiskUsedMB { get; set; }
        /// <summary>
        /// Occupancy is a string and is not derived from the disk capacity and used values, so any
        /// percentage formatting is up to whoever sets it.
        /// </summary>
        [ExcelCategory("Guest VM % Occupancy", CellValues.String)]
        public string guestVmOccupancyPercent { get; set; }
        [ExcelCategory("Virtual Disk Size (MiB)", CellValues.Number)]
        public long virtualDiskSizeMB { get; set; }
        [ExcelCategory("Virtual Disk Used (MiB)", CellValues.Number)]
        public long virtualDiskUsedMB { get; set; }
        [ExcelCategory("EvteTo Tools Version", CellValues.String)]
        public string evteToToolsVersion { get; set; }
        [ExcelCategory("Connection State", CellValues.String)]
        public string connectionState { get; set; }
        /// <summary>
        /// isTemplate is a bool tagged with a String cell type.
        /// </summary>
        [ExcelCategory("Template", CellValues.String)]
        public bool isTemplate { get; set; }
        /// <summary>
        /// unsharedMB, Disks and NICs are nullable, so a missing figure stays empty instead of
        /// reading as 0, unlike the plain long columns.
        /// </summary>
        [ExcelCategory("Unshared (MiB)", CellValues.Number)]
        public long? unsharedMB { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public string dataCenter { get; set; }
        [ExcelCategory("Cluster", CellValues.String)]
        public string cluster { get; set; }
        [ExcelCategory("Hypervisor", CellValues.String)]
        public string hypervisor { get; set; }
        /// <summary>
        /// As in the server tabs, the four guest IP columns are the only ones passing true as a
        /// third ExcelCategory argument.
        /// </summary>
        [ExcelCategory("Guest IP1", CellValues.String, true)]
        public string Ip1 { get; set; }
        [ExcelCategory("Guest IP2", CellValues.String, true)]
        public string Ip2 { get; set; }
        [ExcelCategory("Guest IP3", CellValues.String, true)]
        public string Ip3 { get; set; }
        [ExcelCategory("Guest IP4", CellValues.String, true)]
        public string Ip4 { get; set; }
        [ExcelCategory("BootTime", CellValues.String)]
        public string BootTime { get; set; }
        [ExcelCategory("Disks", CellValues.Number)]
        public long? Disks { get; set; }
        [ExcelCategory("NICs", CellValues.Number)]
        public long? NICs { get; set; }
    }
}
