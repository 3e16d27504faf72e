using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces
{
    /// <summary>
    /// This is a abstraction of methods to read sql data.
    /// </summary>
    public interface ISqlSyvoVelConfigCollection
    {
        /// <summary>
        /// Keyed results for one named SQL instance.
        /// </summary>
        Task<Dictionary<string, object>> ReadSqlConfigDataAsync(string instanceName, CancellationToken cancellationToken);
    }
}
