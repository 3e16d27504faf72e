/*
 * Describes one row of the "Hypervisors" sheet: each property carries an ExcelCategory attribute
 * giving a column heading and an OpenXml cell type, and two read-only properties derive their
 * values from other fields.
 */
using System;

using SeltaRio.Helper.Excel;

using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Hypervisors")]
    public sealed class HypervisorTab
    {
        [ExcelCategory("Server Name(s)", CellValues.String)]
        public string name { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public string dataCenter { get; set; }
        [ExcelCategory("Cluster", CellValues.String)]
        public string cluster { get; set; }
        [ExcelCategory("OS", CellValues.String)]
        public string operatingSystem { get; set; }
        [ExcelCategory("Manufacturer", CellValues.String)]
        public string manufacturer { get; set; }
        [ExcelCategory("Model", CellValues.String)]
        public string model { get; set; }
        [ExcelCategory("CPU Sockets", CellValues.Number)]
        public long sockets { get; set; }
        [ExcelCategory("CPU Cores", CellValues.Number)]
        public long cores { get; set; }
        [ExcelCategory("CPU Description", CellValues.String)]
        public string description { get; set; }
        /// <summary>
        /// Computed on every read as cores times cpuGHz, e.g. 8 cores at 2.5 GHz give 20.0; it has
        /// no setter and is zero while either input is unset.
        /// </summary>
        [ExcelCategory("Net Clock Speed (GHz)", CellValues.Number)]
        public double NetClockSpeed => (double)cores * cpuGHz;

        [ExcelCategory("CPU Clock Speed (GHz)", CellValues.Number)]
        public double cpuGHz { get; set; }
        /// <summary>
        /// CpuThreads and numberOfHbas are nullable, so an unknown count stays empty rather than
        /// reading as 0.
        /// </summary>
        [ExcelCategory("CPU Threads", CellValues.Number)]
        public long? CpuThreads { get; set; }
        [ExcelCategory("Memory (KiB)", CellValues.Number)]
        public double physicalMemoryKB { get; set; }
        [ExcelCategory("Local Capacity (GiB)", CellValues.Number)]
        public long localCapacityGB { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long freeCapacityGB { get; set; }
        /// <summary>
        /// Local minus free capacity, e.g. 500 - 120 = 380 GiB; read-only, and negative if
        /// freeCapacityGB exceeds localCapacityGB.
        /// </summary>
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long usedCapacity => localCapacityGB - freeCapacityGB;

        [ExcelCategory("Guest VM Count", CellValues.Number)]
        public long guestVmCount { get; set; }
        [ExcelCategory("Number of NICs", CellValues.Number)]
        public long numberOfNics { get; set; }
        [ExcelCategory("Number of HBAs", CellValues.Number)]
        public long? numberOfHbas { get; set; }
        /// <summary>
        /// The four IP columns pass a third true argument to ExcelCategory, unlike every other
        /// column here.
        /// </summary>
        [ExcelCategory("IP1", CellValues.String, true)]
        public string Ip1 { get; set; }
        [ExcelCategory("IP2", CellValues.String, true)]
        public string Ip2 { get; set; }
        [ExcelCategory("IP3", CellValues.String, true)]
        public string Ip3 { get; set; }
        [ExcelCategory("IP4", CellValues.String, true)]
        public string Ip4 { get; set; }
        [ExcelCategory("Config Status", CellValues.String)]
        public string ConfigStatus { get; set; }
        /// <summary>
        /// BootTime is kept as text with a String cell type, not as a date value.
        /// </summary>
        [ExcelCategory("BootTime", CellValues.String)]
        public string BootTime { get; set; }
    }
}
