/*
 * Asynchronously builds an asset adaptor from WMI connection options, with a token to cancel the
 * build.
 */
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;

using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IWorkloadsSqlSyvoVelAssetCreator
    {
        Task<IAssetAdaptor> GetAssetAdaptor(WmiConnectionOptions configurationObject, CancellationToken cancellationToken);
    }
}
