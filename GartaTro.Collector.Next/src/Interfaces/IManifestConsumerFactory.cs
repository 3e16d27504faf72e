/*
 * Builds a manifest consumer asynchronously from a typed config, reporting IProgressDetails and
 * accepting cancellation.
 */
using GartaTro.Collector.Common.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerFactory
    {
        Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, System.IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
