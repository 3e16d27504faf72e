/*
 * Reads one named instance's configuration asynchronously into string-keyed objects, unlike the
 * older string-only configuration reader.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.SyvoVel.Interfaces
{
    public interface ISqlSyvoVelConfigCollection
    {
        Task<Dictionary<string, object>> ReadSqlConfigDataAsync(
            string instanceName,
            CancellationToken cancellationToken);
    }
}
