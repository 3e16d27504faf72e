/*
 * Defines one row of the discovered-devices sheet through attributes: each property carries a
 * Column attribute with its header text. The numeric properties also pass data type and style
 * arguments as casts of raw numbers. The class has only plain get/set properties and no logic of
 * its own.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Discovered", hideGreenlines: false, excludeSheet: true)]
    public class SheetDiscoveredRow
    {
        [Column("IP Address")]
        public string IpAddress { get; set; }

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
        public string ActiveDirectoryName { get; set; }

        [Column("AD PATH\u00A0")]
        public string ActiveDirectoryPath { get; set; }

        /// <summary>
        /// The numeric columns pass the same raw-cast arguments: CpuSockets and CpuCores use style
        /// 14, while CpuGhz and ProvisionedMemoryGib use 9. Their nullable types let a row carry no
        /// value.
        /// </summary>
        [Column("CPU Sockets\u00A0", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)14)]
        public int? CpuSockets { get; set; }

        [Column("CPU Cores\u00A0", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)14)]
        public int? CpuCores { get; set; }

        [Column("CPU GHz\u00A0", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)9)]
        public double? CpuGhz { get; set; }

        [Column("CPU Description\u00A0")]
        public string CpuDescription { get; set; }

        [Column("Provisioned Memory GiB \u00A0\u00A0", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)9)]
        public ulong? ProvisionedMemoryGib { get; set; }

        [Column("Is Virtual Machine")]
        public string IsVirtualMachine { get; set; }
    }
}
