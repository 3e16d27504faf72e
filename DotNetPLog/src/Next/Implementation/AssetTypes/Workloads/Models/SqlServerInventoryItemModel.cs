/*
 * Describes one database in an instance's inventory: its id and name, file and log sizes in
 * megabytes as decimals, log reuse wait, compatibility level and recovery model.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class SqlServerInventoryItemModel
    {
        public string DatabaseId { get; set; }

        public string DatabaseName { get; set; }

        public decimal DatabaseFileSizeMb { get; set; }

        public decimal LogSizeMb { get; set; }

        public decimal LogUsedMb { get; set; }

        /// <summary>
        /// Set independently of LogSizeMb and LogUsedMb; it is not computed here.
        /// </summary>
        public decimal LogUsedPercentage { get; set; }

        // The reuse wait is the reason the log file cannot be truncated 
        public string LogReuseWaitDescription { get; set; }

        public string DbCompatibilityLevel { get; set; }

        public string RecoveryModel { get; set; }
    }
}
