/*
 * Plain property-bag types describe EFS file systems. Efs holds a list of FileSystem records, and
 * each record has sizes plus a FileSystemStatistics of five Minimum/Average/Maximum metrics. The
 * metric classes differ in numeric type (double?, object or double), and no type has logic,
 * defaults or checks.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    public class ClientConnections
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class DataReadBytesPerSec
    {
        /// <summary>
        /// Object values: a boxed number here needs a type test or conversion before any
        /// arithmetic.
        /// </summary>
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class DataWriteBytesPerSec
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class PercentIoLimit
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class PermittedThroughput
    {
        /// <summary>
        /// Non-nullable, so an absent throughput value can only show as 0.
        /// </summary>
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class FileSystemStatistics
    {
        public ClientConnections ClientConnections { get; set; }
        public DataReadBytesPerSec DataReadBytesPerSec { get; set; }
        public DataWriteBytesPerSec DataWriteBytesPerSec { get; set; }
        public PercentIoLimit PercentIoLimit { get; set; }
        public PermittedThroughput PermittedThroughput { get; set; }
    }

    public class FileSystem
    {
        public string Region { get; set; }
        public string Arn { get; set; }
        public string Name { get; set; }
        public string PerformanceMode { get; set; }
        public string ThroughputMode { get; set; }
        /// <summary>
        /// The three sizes are separate longs. TotalSizeInBytes is stored, not computed: with
        /// Standard at 5,000 and InfrequentAccess at 3,000, it equals 8,000 only if a caller set it
        /// so.
        /// </summary>
        public long StandardSizeInBytes { get; set; }
        public long InfrequentAccessSizeInBytes { get; set; }
        public long TotalSizeInBytes { get; set; }
        public FileSystemStatistics Statistics { get; set; }
    }

    public class Efs
    {
        public List<FileSystem> FileSystems { get; set; }
    }
}
