using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors
{
    /// <summary>
    /// Base interface for all collectors. Collectors are
    /// capable of collecting data from various Rubrik API resources.
    /// </summary>
    public interface ICollector : IDisposable
    {
        /// <summary>
        /// Identifies which kind of resource this collector gathers.
        /// </summary>
        ResourceType ResourceType { get; }

        /// <summary>
        /// Progress is reported through progressParameters, and the token lets a caller cancel a
        /// long collection.
        /// </summary>
        Task<CollectorResponseBase> InvokeAsync(ProgressParameters progressParameters,
                                                CancellationToken cancellationToken);
    }

    public interface ICollector<TResponse> : ICollector where TResponse : CollectorResponseBase
    {
        /// <summary>
        /// Hides the untyped InvokeAsync so callers holding the generic interface get TResponse
        /// directly, and implementers must still provide the base method returning
        /// CollectorResponseBase.
        /// </summary>
        new Task<TResponse> InvokeAsync(ProgressParameters progressParameters,
                                        CancellationToken cancellationToken);
    }
}
