/*
 * Holds performance figures for one Disk: read and write IOPS, throughput, latency and average
 * request size, plus average queue depth, all stored as doubles.
 */
namespace DotNetPLog
{
    public class DiskPerformance
    {
        public Disk Disk { get; set; }
        public double ReadIOPS { get; set; }
        public double WriteIOPS { get; set; }
        public double ReadKBPS { get; set; }
        public double WriteKBPS { get; set; }
        public double ReadLatency { get; set; }
        public double WriteLatency { get; set; }
        public double AvgReadSizeKB { get; set; }
        public double AvgWriteSizeKB { get; set; }
        public double AvgQueueDepth { get; set; }
    }
}
