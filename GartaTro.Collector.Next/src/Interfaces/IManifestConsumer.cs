/*
 * A consumer first receives manifest entries, then either commits or aborts them. Entries arrive
 * one at a time, as a whole manifest, or streamed from a BlockingCollection, and further consumers
 * can be attached with AddManifestConsumer. Commit takes an optional JSON config and progress as a
 * double. The CommitAsync overloads instead take typed or no options, IProgressDetails progress
 * and a PauseToken.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumer : IManifestConsumerInformation, GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        Task AddManifestConsumer(IManifestConsumer manifestConsumer);
        Task Add(IManifestEntryConsumable entry, CancellationToken cancellationToken);
        Task Add(IManifestConsumable entries, CancellationToken cancellationToken);
        Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken);
        Task Commit(System.IProgress<double> progress, CancellationToken cancellationToken, JObject config = null);
        /// <summary>
        /// TCommitOptions must be a class with a public parameterless constructor.
        /// </summary>
        Task CommitAsync<TCommitOptions>(TCommitOptions config, System.IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default, PauseToken pauseToken = default) where TCommitOptions: class, new();
        Task CommitAsync(System.IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken = default);
        Task Abort(CancellationToken cancellationToken);
        /// <summary>
        /// Works with the Warnings list and WarningsFileName that this type inherits from
        /// IManifestConsumerInformation.
        /// </summary>
        Task SaveWarningsFile(CancellationToken cancellationToken);
    }
}
