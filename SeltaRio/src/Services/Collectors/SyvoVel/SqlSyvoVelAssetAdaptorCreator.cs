/*
 * Obtains a SQL Server asset adaptor for a WMI connection. It casts the shared collector session
 * to an asset type provider and asks it to connect, passing the options as JSON.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;
using SeltaRio.Services.Collectors.SyvoVel.Interfaces;
using System;
using Newtonsoft.Json.Linq;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class SqlSyvoVelAssetAdaptorCreator : IWorkloadsSqlSyvoVelAssetCreator
    {
        public async Task<IAssetAdaptor> GetAssetAdaptor(WmiConnectionOptions configurationObject, CancellationToken cancellationToken)
        {
            // Progress reports from the connection go to a Progress object with no handler, so
            // nothing observes them.
            return await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnection(
                "SQL_SERVER_01",
                JObject.FromObject(configurationObject),
                new Progress<double>(),
                cancellationToken
            );
        }
    }
}
