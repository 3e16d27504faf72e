/*
 * Gives the row shape of the "Discovered" worksheet, one row per discovered device, with identity,
 * status, platform and hardware columns. Each property becomes a column, and its Column attribute
 * supplies the header text and, for the hardware figures, the number type and style. Other code
 * fills the instances, and the attributes tell the excel generation library how to lay them out.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Discovered", splitSheets: false)]
    public class SheetDevices
    {
        [Column("IP Address")]
        public string IpAddress { get; set; }
        /// <summary>
        /// Many headers here end in one or more non-breaking spaces (U+00A0). These spaces are part
        /// of the header text, so "HostName" plus two of them is a different string from plain
        /// "HostName". Any lookup by header must use the exact characters.
        /// </summary>
        [Column("HostName\u00A0\u00A0")]
        public string HostName { get; set; }
        [Column("Username\u00A0\u00A0")]
        public string UserName { get; set; }
        [Column("Serial Number\u00A0")]
        public string SerialNumber { get; set; }
        [Column("UUID\u00A0")]
        public string Uuid { get; set; }
        [Column("Overall Status")]
        public string OverallStatus { get; set; }
        [Column("Status Information")]
        public string StatusInformation { get; set; }
        [Column("Source\u00A0")]
        public string Source { get; set; }
        /// <summary>
        /// Timestamp is a string rather than a date, so it appears in whatever format the caller
        /// writes.
        /// </summary>
        [Column("Timestamp")]
        public string Timestamp { get; set; }
        [Column("Vendor\u00A0\u00A0")]
        public string Vendor { get; set; }
        [Column("Model\u00A0\u00A0")]
        public string Model { get; set; }
        [Column("Operating System\u00A0\u00A0")]
        public string OperatingSystem { get; set; }
        [Column("Domain\u00A0\u00A0")]
        public string Domain { get; set; }
        [Column("AD Name\u00A0\u00A0")]
        public string AdName { get; set; }
        [Column("AD PATH\u00A0")]
        public string Adpath { get; set; }
        /// <summary>
        /// The CPU and memory figures are nullable, so a device whose hardware details were not
        /// gathered can keep them null instead of showing zero.
        /// </summary>
        [Column("CPU Sockets\u00A0", DataType.Number, format: DefaultStyleIndex.IntegerFormat)]
        public int? CpuSockets { get; set; }
        [Column("CPU Cores\u00A0", DataType.Number, format: DefaultStyleIndex.IntegerFormat)]
        public int? CpuCores { get; set; }
        [Column("CPU GHz\u00A0", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double? CpugHz { get; set; }
        [Column("CPU Description\u00A0")]
        public string CpuDescription { get; set; }
        /// <summary>
        /// This header has a normal space followed by two non-breaking spaces. The property is a
        /// nullable ulong, so only whole GiB values can be stored even though the two-decimal style
        /// index is applied.
        /// </summary>
        [Column("Provisioned Memory GiB \u00A0\u00A0", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public ulong? GbProvisionedMemory { get; set; }
    }
}
