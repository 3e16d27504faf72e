/*
 * Contract for a disposable top-level collector that returns all gathered resources as one
 * NutanixResources, given a progress sink, a stats flag and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities.Progress;

namespace GartaTro.Collector.Nutanix.Collectors
{
    public interface IMainCollector : IDisposable
    {
        Task<NutanixResources> GetResourcesAsync(IProgress<IProgressDetails> collectorProgress, bool collectStats, CancellationToken cancellationToken);
    }
}
