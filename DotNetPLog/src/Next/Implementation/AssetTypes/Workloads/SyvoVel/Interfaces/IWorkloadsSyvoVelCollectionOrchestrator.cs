/*
 * Declares the two collection runs an asset adaptor can start, config and performance. Both take
 * the adaptor itself, the gather options and a cancellation token, and both return manifest
 * entries in a BlockingCollection.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Collector.Next.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces
{
    public interface IWorkloadsSyvoVelCollectionOrchestrator
    {
        Task<BlockingCollection<IManifestEntry>> RunConfigCollection(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options, CancellationToken cancellationToken);

        Task<BlockingCollection<IManifestEntry>> RunPerformanceCollection(IAssetAdaptor assetAdaptor,SqlSyvoVelGatherOptions options, CancellationToken cancellationToken);
    }
}
