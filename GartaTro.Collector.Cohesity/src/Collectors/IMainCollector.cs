using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities.Progress;

namespace GartaTro.Collector.Cohesity.Collectors
{
    /// <summary>
    /// Collects resources from API
    /// </summary>
    public interface IMainCollector : IDisposable
    {
        /// <summary>
        /// Gets a collection of Task for collecting data from the API
        /// </summary>
        /// <param name="collectorProgress">Used for reporting progress</param>
        /// <param name="cancellationToken">A cancellation token; used for stopping the collection process</param>
        /// <returns>Collection of tasks for collecting data from the API</returns>
        IEnumerable<Task<CollectorResponse>> GetCollectionTasks(
            IProgress<IProgressDetails> collectorProgress,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates report details after completion
        /// </summary>
        /// <param name="collectorProgress">Used for reporting progress</param>
        void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress);
    }
}
