/*
 * Collects performance data using the gather options and asynchronously returns a list of strings;
 * the caller can cancel through the token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Performance;

namespace GartaTro.AssetType.SqlServer.SyvoVel.Interfaces
{
    public interface ISqlSyvoVelPerformanceCollection
    {
        Task<IList<string>> ReadSqlPerformanceDataAsync(
            SqlSyvoVelGatherOptions collectionOptions, 
            CancellationToken cancellationToken);
    }
}
