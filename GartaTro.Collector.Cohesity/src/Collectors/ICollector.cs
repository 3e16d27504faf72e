using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities.Progress;

namespace GartaTro.Collector.Cohesity.Collectors
{
    /// <summary>
    /// Interface of Collector
    /// </summary>
    public interface ICollector : IDisposable
    {
        /// <summary>
        /// Method responsible for collecting data from the API
        /// </summary>
        /// <param name="progressParameters">Contains values needed for reporting progress</param>
        /// <param name="cancellationToken">A cancellation token; used to stop the collection process</param>
        /// <returns>Task for collecting data from the API</returns>
        IEnumerable<Task<CollectorResponse>> Collect(
            ProgressParameters progressParameters,
            CancellationToken cancellationToken);
    }
}
