/*
 * Offers three asynchronous WMI reads per instance name: the summary configuration, per-database
 * inventory, and a performance snapshot, each returning its own model.
 */
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Models;

namespace GartaTro.AssetType.SqlServer.SyvoVel.Interfaces
{
    public interface IWmiCollectionHandler
    {
        Task<SqlServerConfigurationModel> ReadSqlSummaryData(string instanceName);
        Task<SqlServerInventoryModel> ReadSqlInventoryData(string instanceName);
        Task<SqlServerWmiPerformanceModel> ReadSqlPerformanceData(string instanceName);
    }
}
