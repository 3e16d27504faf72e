/*
 * One database row of inventory: id, name, file and log sizes in megabytes, log usage, log reuse
 * wait, compatibility level and recovery model.
 */
namespace GartaTro.AssetType.SqlServer.Models
{
    public class SqlServerInventoryItemModel
    {
        public string DatabaseId { get; set; }
        public string DatabaseName { get; set; }
        public decimal DatabaseFileSizeMb { get; set; }
        public decimal LogSizeMb { get; set; }
        public decimal LogUsedMb { get; set; }
        public decimal LogUsedPercentage { get; set; }
        public string LogReuseWaitDescription { get; set; }
        public string DbCompatibilityLevel { get; set; }
        public string RecoveryModel { get; set; }
    }
}
