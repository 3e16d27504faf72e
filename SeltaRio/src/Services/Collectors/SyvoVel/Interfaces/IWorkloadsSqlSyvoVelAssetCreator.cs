/*
 * Builds an IAssetAdaptor asynchronously from WMI connection options. The work can be cancelled
 * through the supplied token.
 */
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;
using System.Threading.Tasks;
using System.Threading;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IWorkloadsSqlSyvoVelAssetCreator
    {
        Task<IAssetAdaptor> GetAssetAdaptor(WmiConnectionOptions configurationObject, CancellationToken cancellationToken);
    }
}
