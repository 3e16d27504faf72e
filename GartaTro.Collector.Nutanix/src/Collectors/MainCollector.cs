/*
 * Runs a set of resource collectors one after another against the management interface and wraps
 * all their responses in one NutanixResources result. GetResourcesAsync first sizes a shared
 * progress state from every collector's active endpoint count. It then takes one of two paths,
 * chosen by the provider type given at construction. The V4 path runs every collector in list
 * order. The other path runs all but the two HyperV collectors, then runs each of those only when
 * the virtual machine or virtual disk result is missing or empty. The instance owns its collectors
 * and disposes them with itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;

namespace GartaTro.Collector.Nutanix.Collectors
{
    public class MainCollector : IMainCollector, IDisposable
    {
        /// <summary>
        /// Run order follows this list. It also holds the HyperV fallback collectors, and Dispose
        /// disposes every entry.
        /// </summary>
        private readonly List<ICollector> _collectors;
        private readonly ProviderType _providerType;
        /// <summary>
        /// One stopwatch is reused for every collector and restarted before each call, so its
        /// reading covers only the most recent collector.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch _individualCollectorTimer = new System.Diagnostics.Stopwatch();

        public MainCollector(Config config, ILogger logger, IClientFactory clientFactory,
            List<ICollector> collectors, ProviderType providerType)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

            _collectors = collectors;
            // Each entry is checked for null here, so a null collector fails at construction
            // instead of partway through a run.
            _collectors.ForEach(c => { Guard.ArgumentIsNotNull(c, nameof(c)); });
            Logger = logger;
            _providerType = providerType;
        }

        protected ILogger Logger { get; }

        public async Task<NutanixResources> GetResourcesAsync(IProgress<IProgressDetails> collectorProgress, bool collectStats,
            CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

            // The same ProgressParameters instance is handed to every collector, so they all
            // report into one shared ProgressState.
            var (total, progress, progressState) = SetupProgressBar(collectorProgress);
            var sequentialCollectorResults = new List<CollectorResponseBase>();

            // V4 runs every collector, HyperV ones included, and has no fallback step.
            if (_providerType == ProviderType.V4)
            {
                Logger.Log(LogLevel.Info, "Nutanix-V4 Collector BEGIN");
                var overallTimerV4 = System.Diagnostics.Stopwatch.StartNew();

                sequentialCollectorResults.AddRange(await RunCollectorTasks(progress, collectStats, _collectors, cancellationToken));

                Logger.Log(LogLevel.Info, $"Completed sequential execution of all collector tasks for V4 in {overallTimerV4.Elapsed.TotalSeconds:F3} seconds");
            }
            else
            {
                Logger.Log(LogLevel.Info, $"Nutanix Collector BEGIN: collectStats: {collectStats}");

                // HyperV collectors are held back from the first pass so that they run only as a
                // fallback in CheckRunV1Collections.
                var legacyCollectors = _collectors.Where(c => c.ResourceType != NutanixResourceType.HypervDisks && c.ResourceType != NutanixResourceType.HypervVms);

                var overallTimerV4 = System.Diagnostics.Stopwatch.StartNew();
                Logger.Log(LogLevel.Info, "Using sequential execution of all collector tasks");

                sequentialCollectorResults.AddRange(await RunCollectorTasks(progress, collectStats, legacyCollectors, cancellationToken));
                // Must follow the first pass, because it inspects that pass's results and appends
                // any fallback results to the same list.
                await CheckRunV1Collections(progress, collectStats, sequentialCollectorResults, cancellationToken);

                Logger.Log(LogLevel.Info, $"Completed sequential execution of all collector tasks in {overallTimerV4.Elapsed.TotalSeconds:F3} seconds");
            }

            // Sent after both paths, so the consumer always gets a final report with Completed
            // equal to Total.
            CompleteProgressBar(collectorProgress, progressState, total);

            return new NutanixResources(sequentialCollectorResults);
        }

        private async Task<List<CollectorResponseBase>> RunCollectorTasks(ProgressParameters progress, bool collectStats,
            IEnumerable<ICollector> collectors, CancellationToken cancellationToken)
        {
            var collectorResults = new List<CollectorResponseBase>();

            foreach (var collector in collectors)
            {
                _individualCollectorTimer.Restart();
                collectorResults.Add(await collector.InvokeAsync(progress, collectStats, cancellationToken));
                _individualCollectorTimer.Stop();
                Logger.Log(LogLevel.Info, $"Completed sequential execution of {collector.ResourceType} collector task in {_individualCollectorTimer.Elapsed.TotalSeconds:F3} seconds");
            }

            return collectorResults;
        }

        /// <summary>
        /// Checks the first VirtualMachines result and the first VirtualDisks result independently.
        /// For example, if the VM result has TotalItems 0 while the disks result has 12, only the
        /// HypervVms collector runs and its response is appended; the empty VM result also stays in
        /// the list. A missing fallback collector is only logged.
        /// </summary>
        private async Task CheckRunV1Collections(ProgressParameters progress, bool collectStats, List<CollectorResponseBase> collectorResults, CancellationToken cancellationToken)
        {
            var vmCollectionResult = collectorResults.FirstOrDefault(r => r.ResourceType == NutanixResourceType.VirtualMachines);
            // A null result means no VirtualMachines collector was in the list, and that case is
            // handled the same as zero items.
            if (vmCollectionResult is null || vmCollectionResult.TotalItems <= 0)
            {
                Logger.Log(LogLevel.Info, $"No {NutanixResourceType.VirtualMachines} returned from v2 API call, gathering {NutanixResourceType.HypervVms} via v1 API");
                var hypervVmsCollector = _collectors.FirstOrDefault(c => c.ResourceType == NutanixResourceType.HypervVms);
                if (hypervVmsCollector is null)
                {
                    Logger.Log(LogLevel.Info, $"No {NutanixResourceType.HypervVms} collector has been run. If this Collector was expected, check if the Nutanix V1 Calls feature is enabled.");
                }
                else
                {
                    collectorResults.Add(await hypervVmsCollector.InvokeAsync(progress, collectStats, cancellationToken));
                }
            }

            var vDiskCollectionResult = collectorResults.FirstOrDefault(r => r.ResourceType == NutanixResourceType.VirtualDisks);
            if (vDiskCollectionResult is null || vDiskCollectionResult.TotalItems <= 0)
            {
                Logger.Log(LogLevel.Info, $"No {NutanixResourceType.VirtualDisks} returned from v2 API call, gathering {NutanixResourceType.HypervDisks} via v1 API");
                var hypervDisksCollector = _collectors.FirstOrDefault(c => c.ResourceType == NutanixResourceType.HypervDisks);
                if (hypervDisksCollector is null)
                {
                    Logger.Log(LogLevel.Info, $"No {NutanixResourceType.HypervDisks} collector has been run. If this Collector was expected, check if the Nutanix V1 Calls feature is enabled.");
                }
                else
                {
                    collectorResults.Add(await hypervDisksCollector.InvokeAsync(progress, collectStats, cancellationToken));
                }
            }
        }

        private static void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress, ProgressState progress, int total)
        {
            progress.Completed = total;
            progress.Message = "Complete";
            collectorProgress.Report(progress);
        }

        private (int total, ProgressParameters progress, ProgressState progressState) SetupProgressBar(
            IProgress<IProgressDetails> collectorProgress)
        {
            // Total is the sum of each collector's endpoint count; for example, VStores and
            // VolumeGroups both enabled give 1 + 1 = 2. HyperV collectors are counted here even on
            // the path where they may never run.
            var total = _collectors.Sum(c => c.GetTotalActiveEndpoints());
            var progressState = new ProgressState
            {
                Total = total,
                Message = "Start collecting data",
                Source = ""
            };
            var progress = new ProgressParameters
            {
                ProgressProvider = collectorProgress,
                ProgressState = progressState,
                Count = 0
            };
            return (total, progress, progressState);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does any work: it disposes every collector in the list,
        /// including fallback ones that never ran.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            foreach (var collector in _collectors) collector.Dispose();
        }
    }
}
