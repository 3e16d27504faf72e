/*
 * A collection session is its shared services plus the asset type and consumer registries. The
 * typed Make calls are repeated here with progress and cancellation optional, the short forms its
 * callers (CollectorSession, the orchestrator, the desktop program, rapid discovery) use.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICollectorSession : ICollectorSessionInformation, IAssetTypeProvider, IManifestConsumerProvider
    {
        new Task<IAssetAdaptor> MakeAssetConnectionAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default);
        new Task<IManifestConsumer> MakeManifestConsumerAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default);
    }
}
