/*
 * Declares an asynchronous WMI read of performance figures for one named SQL Server instance,
 * returned as SqlServerWmiPerformanceModel.
 */
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces
{
    public interface IPerformanceDataWmiHandler
    {
        Task<SqlServerWmiPerformanceModel> HandlePerformanceDataWmi(string instanceName);
    }
}
