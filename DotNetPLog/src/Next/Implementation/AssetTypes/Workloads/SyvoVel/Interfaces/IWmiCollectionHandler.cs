/*
 * Declares the three WMI reads made for one SQL Server instance: summary configuration,
 * per-database inventory and performance figures, each asynchronous and keyed by the instance
 * name.
 */
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces
{
    public interface IWmiCollectionHandler
    {
        Task<SqlServerConfigurationModel> ReadSqlSummaryData(string instanceName);

        Task<SqlServerInventoryModel> ReadSqlInventoryData(string instanceName);

        Task<SqlServerWmiPerformanceModel> ReadSqlPerformanceData(string instanceName);
    }
}
