/*
 * Drives collection for an asset adaptor in two separate runs, configuration and performance; each
 * run takes the same gather options and cancellation token and returns manifest entries in a
 * thread-safe BlockingCollection.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.AssetType.SqlServer.SyvoVel.Interfaces
{
    public interface IWorkloadsSyvoVelCollectionOrchestrator
    {
        Task<BlockingCollection<IManifestEntry>> RunConfigCollection(
            IAssetAdaptor assetAdaptor,
            SqlSyvoVelGatherOptions options,
            CancellationToken cancellationToken);


        Task<BlockingCollection<IManifestEntry>> RunPerformanceCollection(
            IAssetAdaptor assetAdaptor, 
            SqlSyvoVelGatherOptions options, 
            CancellationToken cancellationToken);
    }
}
