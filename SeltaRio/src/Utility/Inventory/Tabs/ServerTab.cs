/*
 * Describes one row of the "Servers" sheet; it shares most columns with the hypervisor row but has
 * no datacenter, cluster, thread, VM, NIC or HBA columns, adds a service tag, and derives two
 * columns from other properties.
 */
using SeltaRio.Helper.Excel;

using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Servers")]
    public sealed class ServerTab
    {
        [ExcelCategory("Server Name(s)", CellValues.String)]
        public string name { get; set; }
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
        /// cores times cpuGHz, recomputed on each read, e.g. 4 cores at 3.0 GHz give 12.0; zero
        /// when either input is unset.
        /// </summary>
        [ExcelCategory("Net Clock Speed (GHz)", CellValues.Number)]
        public double NetClockSpeed => (double)cores * cpuGHz;

        [ExcelCategory("CPU Clock Speed (GHz)", CellValues.Number)]
        public double cpuGHz { get; set; }
        [ExcelCategory("Memory (KiB)", CellValues.Number)]
        public double physicalMemoryKB { get; set; }
        [ExcelCategory("Local Capacity (GiB)", CellValues.Number)]
        public long localCapacityGB { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long freeCapacityGB { get; set; }
        /// <summary>
        /// localCapacityGB minus freeCapacityGB, e.g. 250 - 100 = 150 GiB; there is no setter, so
        /// assigning it does not compile.
        /// </summary>
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long usedCapacity => localCapacityGB - freeCapacityGB;

        /// <summary>
        /// Each IP column passes an extra true argument to ExcelCategory, which no other column in
        /// this row does.
        /// </summary>
        [ExcelCategory("IP1", CellValues.String, true)]
        public string Ip1 { get; set; }
        [ExcelCategory("IP2", CellValues.String, true)]
        public string Ip2 { get; set; }
        [ExcelCategory("IP3", CellValues.String, true)]
        public string Ip3 { get; set; }
        [ExcelCategory("IP4", CellValues.String, true)]
        public string Ip4 { get; set; }
        /// <summary>
        /// The property is named ServiceTag1 but its column heading is plain "Service Tag".
        /// </summary>
        [ExcelCategory("Service Tag", CellValues.String)]
        public string ServiceTag1 { get; set; }
    }
}
