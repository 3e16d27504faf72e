using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;

namespace GartaTro.Collector.Cohesity.Collectors
{
    /// <summary>
    /// Implementation of <see cref="IMainCollector"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MainCollector : IMainCollector
    {
        /// <summary>
        /// Total number of resources collected 
        /// </summary>
        private const int ResourceCount = 39;
        /// <summary>
        /// This list owns the collectors: Dispose disposes each of them, so they must not be shared
        /// with another owner.
        /// </summary>
        private readonly List<ICollector> collectors;

        /// <summary>
        /// Initializes a new instance of MainCollector
        /// </summary>
        /// <param name="config">Configuration</param>
        /// <param name="logger">Logger</param>
        /// <param name="cohesityConnector">Connector to the API</param>
        /// <param name="collectors">Collectors to run</param>
        public MainCollector(
            IConfig config,
            ILogger logger,
            ICohesityConnector cohesityConnector,
            List<ICollector> collectors)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(cohesityConnector, nameof(cohesityConnector));
            this.collectors = collectors;
            // Only the reference is stored: the caller's list is used directly, so later changes
            // to it affect which collectors run and are disposed. A null list fails here on
            // ForEach before any element check.
            this.collectors.ForEach(c => Guard.ArgumentIsNotNull(c, nameof(c)));
        }


        /// <summary>
        /// Gets a collection of Task for collecting data from the API
        /// </summary>
        /// <param name="progress">Used for reporting progress</param>
        /// <param name="cancellationToken">A cancellation token; used for stopping the collection process</param>
        /// <returns>Collection of tasks for collecting data from the API</returns>
        public IEnumerable<Task<CollectorResponse>> GetCollectionTasks(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(progress, nameof(progress));
            var progressParams = SetupProgressBar(progress);
            // SelectMany is lazy: each collector's Collect runs only when the caller enumerates
            // the result, and enumerating twice calls Collect twice. Every collector shares the
            // same ProgressParameters, so its Count accumulates across all of them.
            return collectors.SelectMany(collector => collector.Collect(progressParams, cancellationToken));
        }

        /// <summary>
        /// Updates report details after completion
        /// </summary>
        /// <param name="collectorProgress">Used for reporting progress</param>
        public void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress)
        {
            // This reports Completed equal to Total, which shows 100% whether or not every
            // collector finished or succeeded.
            var progressState = new ProgressState
                                {
                                    Total = ResourceCount,
                                    Completed = ResourceCount,
                                    Message = "Data collection completed",
                                    Source = string.Empty
                                };
            collectorProgress.Report(progressState);
        }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            Dispose(disposing: true);
            // Suppressing finalization after disposal avoids a second cleanup pass by a derived
            // finalizer.
            GC.SuppressFinalize(obj: this);
        }

        /// <summary>
        /// Further cleanup work to dispose any disposable field
        /// </summary>
        /// <param name="disposing">Dispose is called</param>
        protected virtual void Dispose(bool disposing)
        {
            // When called from a finalizer, the managed collectors may already be finalized, so
            // they are not touched.
            if (!disposing)
            {
                return;
            }

            foreach (var collector in collectors)
                collector.Dispose();
        }

        /// <summary>
        /// Sets up progress bar
        /// </summary>
        /// <param name="collectorProgress">Used for reporting progress</param>
        /// <returns><see cref="ProgressParameters"/></returns>
        private ProgressParameters SetupProgressBar(IProgress<IProgressDetails> collectorProgress)
        {
            // Total is fixed at ResourceCount rather than the number of collectors, so percentages
            // are right only while the collectors report 39 resources between them.
            var progressState = new ProgressState
                                {
                                    Total = ResourceCount,
                                    Message = "Start collecting data",
                                    Source = string.Empty
                                };

            return new ProgressParameters
                   {
                       ProgressProvider = collectorProgress,
                       ProgressState = progressState,
                       Count = 0
                   };
        }
    }
}
