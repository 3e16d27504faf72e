using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Progress;

namespace GartaTro.Collector.Nutanix.Collectors
{ 
    /// <summary>
    /// Interface representing a collector responsible for collecting resources.
    /// </summary>
    public interface ICollector : IDisposable
    {
        /// <summary>
        /// Invokes the collector asynchronously to collect resources.
        /// </summary>
        /// <param name="progressParameters">Progress parameters for tracking the collection process.</param>
        /// <param name="collectStats">Flag indicating whether to collect stats.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>A task representing the asynchronous operation, which returns the collected resources.</returns>
        Task<CollectorResponseBase> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the type of resource being collected.
        /// </summary>
        ResourceType ResourceType { get; }

        /// <summary>
        /// Gets the total number of active endpoints.
        /// </summary>
        /// <returns>The total number of active endpoints.</returns>
        int GetTotalActiveEndpoints();
    }

    /// <summary>
    /// Interface representing a generic collector responsible for collecting resources.
    /// </summary>
    public interface ICollector<TResponse> : ICollector
        where TResponse : CollectorResponseBase
    {
        /// <summary>
        /// Invokes the collector asynchronously to collect resources.
        /// </summary>
        /// <param name="progressParameters">Progress parameters for tracking the collection process.</param>
        /// <param name="collectStats">Flag indicating whether to collect stats.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>A task representing the asynchronous operation, which returns the collected resources.</returns>
        Task<TResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken);
    }
}
