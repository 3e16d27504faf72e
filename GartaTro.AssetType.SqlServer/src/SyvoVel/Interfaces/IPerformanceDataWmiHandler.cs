/*
 * Takes an instance name and asynchronously produces one WMI performance snapshot for that
 * instance.
 */
using GartaTro.AssetType.SqlServer.Models;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.SyvoVel.Interfaces
{
    public interface IPerformanceDataWmiHandler
    {
        Task<SqlServerWmiPerformanceModel> HandlePerformanceDataWmi(string instanceName);
    }
}
