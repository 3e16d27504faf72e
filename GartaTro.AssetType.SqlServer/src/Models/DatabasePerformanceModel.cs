/*
 * Holds one database's sample: transactions per second, plus data, log and used-log file sizes in
 * kilobytes.
 */
namespace GartaTro.AssetType.SqlServer.Models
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
