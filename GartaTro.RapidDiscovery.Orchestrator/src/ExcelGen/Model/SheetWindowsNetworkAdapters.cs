/*
 * Defines one row of the "Windows Network Adapters" worksheet: a host, its IP address and
 * operating system, and one network adapter's ID, name and speed. Properties map to columns
 * through Column attributes, and the ID and speed are numeric columns.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Windows Network Adapters", splitSheets: false)]
    public class SheetWindowsNetworkAdapters
    {
        [Column]
        public string HostName { get; set; }
        [Column("IP Address")]
        public string IpAddress { get; set; }
        [Column("Operating System")]
        public string OperatingSystem { get; set; }
        /// <summary>
        /// Device ID is held as a non-nullable ulong written as a Number with the integer style,
        /// not as text, so an unset ID shows as 0.
        /// </summary>
        [Column("Device ID", DataType.Number, format: DefaultStyleIndex.IntegerFormat)]
        public ulong DeviceID { get; set; }
        [Column("NIC Name")]
        public string NICName { get; set; }
        /// <summary>
        /// Speed is a nullable ulong, so an adapter with no reported speed can be left null rather
        /// than shown as 0.
        /// </summary>
        [Column("NIC Speed\u00A0", DataType.Number, format: DefaultStyleIndex.IntegerFormat)]
        public ulong? NICSpeed { get; set; }
    }
}
