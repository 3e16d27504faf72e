/*
 * Holds per-database performance figures: a transaction rate, plus data file, log file and used
 * log sizes in kilobytes, all as unsigned values.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class DatabasePerformanceModel
    {
        public string DatabaseName { get; set; }

        public ulong TransactionsPerSecond { get; set; }

        public ulong DataFilesSizeKb { get; set; }

        public ulong LogFilesSizeKb { get; set; }

        public ulong LogFilesUsedSizeKb { get; set; }
    }
}
