/*
 * Declares config collection for an asset adaptor, taking a progress reporter and cancellation
 * token and yielding manifest entries in a BlockingCollection.
 */
using Collector.Next.Interfaces;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces
{
    public interface IWorkloadsCollectionOrchestrator
    {
        Task<BlockingCollection<IManifestEntry>> RunConfigCollection(IAssetAdaptor assetAdaptor, System.IProgress<double> progress, System.Threading.CancellationToken cancellationToken);
    }
}
