/*
 * Contract for a disposable collector that yields tasks each producing a CollectorResponseBase,
 * reports through the given progress sink, and closes that progress via CompleteProgressBar.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Progress;

namespace GartaTro.Collector.Rubrik.Collectors
{
    public interface IMainCollector : IDisposable
    {
        IEnumerable<Task<CollectorResponseBase>> GetCollectionTasks(IProgress<IProgressDetails> collectorProgress, CancellationToken cancellationToken);
        void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress);
    }
}
