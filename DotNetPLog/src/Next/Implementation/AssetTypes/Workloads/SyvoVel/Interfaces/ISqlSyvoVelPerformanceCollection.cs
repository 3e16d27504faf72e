/*
 * Declares asynchronous performance collection that takes gather options and a cancellation token
 * and yields a list of strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces
{
    public interface ISqlSyvoVelPerformanceCollection
    {
        Task<IList<string>> ReadSqlPerformanceDataAsync(SqlSyvoVelGatherOptions collectionOptions, CancellationToken cancellationToken);
    }
}
