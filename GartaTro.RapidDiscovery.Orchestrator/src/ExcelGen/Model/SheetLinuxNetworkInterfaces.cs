/*
 * Declares three worksheet layouts through Sheet and Column attributes: Linux network interfaces,
 * Windows cluster partitions and Windows clusters. Each property maps to one column with its
 * header text, data type and style index.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Linux Network Interfaces", false, true)]
    public class SheetLinuxNetworkInterfaces
    {
        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string HostName { get; set; }

        /// <summary>
        /// The header ends in a non-breaking space (U+00A0), so it is not the same string as the
        /// "Operating System" headers used by the other sheets here.
        /// </summary>
        [Column("Operating System\u00A0", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string OperatingSystem { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Interface { get; set; }

        [Column("IP Address", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string IpAddress { get; set; }

        /// <summary>
        /// The header ends in two non-breaking spaces; Speed is a nullable number here although the
        /// Linux interface detail model keeps speed as a string.
        /// </summary>
        [Column("Speed Mb/s\u00A0\u00A0", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public double? Speed { get; set; }
    }

    [Sheet("Windows Cluster Partitions", false, true)]
    public class SheetWindowsClusterPartitions
    {
        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string HostName { get; set; }

        [Column("Operating System", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string OperatingSystem { get; set; }

        [Column("Cluster Partition Filesystem", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string ClusterPartitionFilesystem { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Path { get; set; }

        [Column("Volume Label\u00A0", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string VolumeLabel { get; set; }

        /// <summary>
        /// The serial number is text in this sheet although the partition detail model holds it as
        /// a long.
        /// </summary>
        [Column("Serial Number\u00A0", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Sizes are non-nullable doubles, so an unset value is 0 rather than null.
        /// </summary>
        [Column("Size GiB", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public double SizeGB { get; set; }

        [Column("Free GiB", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public double FreeGB { get; set; }
    }

    /// <summary>
    /// Holds the columns for a host's cluster membership: host, operating system, cluster FQDN and
    /// cluster name.
    /// </summary>
    [Sheet("Windows Cluster", false, true)]
    public class SheetWindowsCluster
    {
        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string HostName { get; set; }

        [Column("Operating System", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string OperatingSystem { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string FQDN { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Name { get; set; }
    }
}
