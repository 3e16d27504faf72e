/*
 * Holds one ESX host's inventory as a flat row for the ESX Hosts sheet, with each property tagged
 * by ExcelCategory to give its column caption and OpenXML CellValues type. Identity and hardware
 * text sits beside numeric CPU, memory, storage and count figures, and the class only stores what
 * a caller assigns.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("ESX Hosts")]
    public sealed class ExcelESXHostsTab
    {
        [ExcelCategory("Host Name", CellValues.String)]
        public string Name { get; set; }
        [ExcelCategory("Datacenter", CellValues.String)]
        public string DataCenter { get; set; }
        [ExcelCategory("vCenter", CellValues.String)]
        public string VCenter { get; set; }
        [ExcelCategory("Cluster", CellValues.String)]
        public string ClusterName { get; set; }
        [ExcelCategory("OS", CellValues.String)]
        public string OS { get; set; }
        [ExcelCategory("Manufacturer", CellValues.String)]
        public string Manufacturer { get; set; }
        [ExcelCategory("Model", CellValues.String)]
        public string Model { get; set; }
        [ExcelCategory("Serial No", CellValues.String)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// Non-nullable numbers such as sockets and cores read as 0 when never set, while the
        /// nullable ones further down can stay null.
        /// </summary>
        [ExcelCategory("CPU Sockets", CellValues.Number)]
        public long CPUSockets { get; set; }
        [ExcelCategory("CPU Cores", CellValues.Number)]
        public long CPUCores { get; set; }
        [ExcelCategory("CPU Description", CellValues.String)]
        public string CPUDescription { get; set; }
        [ExcelCategory("Net Clock Speed (GHz)", CellValues.Number)]
        public Double NetClockSpeed { get; set; }
        [ExcelCategory("CPU Clock Speed (GHz)", CellValues.Number)]
        public Double CPUClockSpeed { get; set; }
        [ExcelCategory("CPU Threads", CellValues.Number)]
        public long? NumCpuThreads { get; set; }
        [ExcelCategory("Memory (KiB)", CellValues.Number)]
        public Double MemoryKB { get; set; }
        /// <summary>
        /// Total, free and used local capacity are three independent setters. Nothing here derives
        /// used from the other two, so a caller has to keep them consistent.
        /// </summary>
        [ExcelCategory("Local Capacity (GiB)", CellValues.Number)]
        public long? TotalLocalCapacity { get; set; }
        [ExcelCategory("Free Capacity (GiB)", CellValues.Number)]
        public long? FreeLocalCapacity { get; set; }
        [ExcelCategory("Used Capacity (GiB)", CellValues.Number)]
        public long? UsedLocalCapacity { get; set; }
        [ExcelCategory("Guest VM Count", CellValues.Number)]
        public int? GuestVMCount { get; set; }
        [ExcelCategory("Number of NICs", CellValues.Number)]
        public int? NicCount { get; set; }
        [ExcelCategory("Number of HBAs", CellValues.Number)]
        public long? NumHBAs { get; set; }
        /// <summary>
        /// Exactly three address slots exist, so for a host with more addresses the caller chooses
        /// which three to fill.
        /// </summary>
        [ExcelCategory("IP1", CellValues.String)]
        public String IP1 { get; set; }
        [ExcelCategory("IP2", CellValues.String)]
        public String IP2 { get; set; }
        [ExcelCategory("IP3", CellValues.String)]
        public String IP3 { get; set; }
        [ExcelCategory("Config Status", CellValues.String)]
        public String ConfigStatus { get; set; }
        /// <summary>
        /// Boot time is stored as preformatted text under a String cell type rather than as a
        /// number.
        /// </summary>
        [ExcelCategory("Boot Time", CellValues.String)]
        public String BootTime { get; set; }
    }
}
