/*
 * Drives an injected list of collectors as one run. GetCollectionTasks builds one shared progress
 * object whose total is a fixed constant, and hands it to every collector's InvokeAsync.
 * CompleteProgressBar later reports that same constant as completed. The expected order is: get
 * the tasks, await them, call CompleteProgressBar, then Dispose, which disposes each collector in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Collectors.Events;
using GartaTro.Collector.Rubrik.Collectors.EvteTo;
using GartaTro.Collector.Rubrik.Collectors.VolumeGroups;
using GartaTro.Collector.Rubrik.Collectors.WindowsClusters;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Collectors.UnmanagedObjects;
using GartaTro.Collector.Rubrik.Collectors.ConfigHistory;

namespace GartaTro.Collector.Rubrik.Collectors
{
    [ExcludeFromCodeCoverage]
    public class MainCollector : IMainCollector, IDisposable
    {
        /// <summary>
        /// Resource count should be updated as and when new collector is added.
        /// This helps us display the progress bar correctly.
        /// </summary>
        private const int ResourceCount = 71;

        /// <summary>
        /// Kept as the list passed to the constructor, not a copy, so later changes to that list by
        /// the caller are seen here.
        /// </summary>
        private readonly List<ICollector> collectors;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The Rubrik connector.</param>
        public MainCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector, List<ICollector> collectors)
        {
            // The config, logger and connector are checked for null but never stored; only the
            // collectors list is kept.
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(rubrikConnector, nameof(rubrikConnector));
            this.collectors = collectors;
            // Each element is null-checked, with "c" as the reported argument name. The list
            // itself is not checked, so passing a null list fails at the ForEach call.
            this.collectors.ForEach((c => { Guard.ArgumentIsNotNull(c, nameof(c)); }));
        }

        /// <inheritdoc />
        public IEnumerable<Task<CollectorResponseBase>> GetCollectionTasks(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(progress, nameof(progress));
            // Runs at once, before any collector starts, and produces one ProgressParameters
            // instance that every collector receives.
            var progressParams = SetupProgressBar(progress);
            // The LINQ query is deferred, so no InvokeAsync call is made until the returned
            // sequence is enumerated. Enumerating it twice starts every collector a second time.
            var tasks = from collector in collectors select collector.InvokeAsync(progressParams, cancellationToken);
            return tasks.Select(t => t);
        }

        /// <inheritdoc />
        public void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress)
        {
            // Setting Total and Completed to the same constant, 71 of 71, marks the run as fully
            // done whatever progress the collectors reported.
            var progressState = new ProgressState()
            {
                Total = ResourceCount,
                Completed = ResourceCount,
                Message = "Data collection completed",
                Source = string.Empty
            };
            collectorProgress.Report(progressState);
        }

        private ProgressParameters SetupProgressBar(IProgress<IProgressDetails> collectorProgress)
        {
            // Completed is left unset here, so the bar starts at the default count against a total
            // of 71.
            var progressState = new ProgressState()
            {
                Total = ResourceCount,
                Message = "Start collecting data",
                Source = string.Empty
            };

            // Count starts at 0 and is shared by every collector through this one object.
            var progressParams = new ProgressParameters
            {
                ProgressProvider = collectorProgress,
                ProgressState = progressState,
                Count = 0
            };
            return progressParams;
        }

        public void Dispose()
        {
            // Finalization is suppressed only after the collectors have been disposed.
            Dispose(true);
            // Suppress finalization.
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Collectors are disposed only on the explicit path; with disposing false nothing is
            // released.
            if (disposing)
            {
                foreach (var collector in collectors)
                {
                    collector.Dispose();
                }
            }
        }
    }
}
