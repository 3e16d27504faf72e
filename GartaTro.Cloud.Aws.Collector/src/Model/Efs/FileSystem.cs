/*
 * Describes one EFS file system. It holds its modes, its size split between standard and
 * infrequent-access storage, and its client, throughput and I/O statistics.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Efs
{
    public class FileSystem
    {
        public string Region
        {
            get; set;
        }

        public string Arn
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string PerformanceMode
        {
            get; set;
        }

        public string ThroughputMode
        {
            get; set;
        }

        public long StandardSizeInBytes
        {
            get; set;
        }

        public long InfrequentAccessSizeInBytes
        {
            get; set;
        }

        /// <summary>
        /// This is worked out on every read and has no setter. For example, 1,000 standard bytes
        /// plus 250 infrequent-access bytes give 1,250.
        /// </summary>
        public long TotalSizeInBytes => InfrequentAccessSizeInBytes + StandardSizeInBytes;

        /// <summary>
        /// This is created with the file system and has no setter. Its metrics stay null until they
        /// are assigned.
        /// </summary>
        public FileSystemStats Statistics
        {
            get;
        } = new FileSystemStats();
    }

    /// <summary>
    /// Every metric here is a nullable double, including the connection count.
    /// </summary>
    public class FileSystemStats
    {
        public MetricStats<double?> ClientConnections
        {
            get; set;
        }

        public MetricStats<double?> DataReadBytesPerSec
        {
            get; set;
        }

        public MetricStats<double?> DataWriteBytesPerSec
        {
            get; set;
        }

        public MetricStats<double?> PercentIoLimit
        {
            get; set;
        }

        public MetricStats<double?> PermittedThroughput
        {
            get; set;
        }
    }
}
