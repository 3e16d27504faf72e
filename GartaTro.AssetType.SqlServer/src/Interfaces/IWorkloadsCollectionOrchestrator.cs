/*
 * Runs configuration collection for an asset adaptor, with progress and cancellation, and returns
 * the manifest entries in a thread-safe BlockingCollection.
 */
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    public interface IWorkloadsCollectionOrchestrator
    {
        Task<BlockingCollection<IManifestEntry>> RunConfigCollection(
            IAssetAdaptor assetAdaptor,
            IProgress<double> progress,
            CancellationToken cancellationToken);
    }
}
