using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.EvteTo
{
    /// <summary>
    /// Collects EvteTo compute clusters as raw JSON records, with no follow-up requests.
    /// </summary>
    public class ComputeClusterCollector : CollectorBase<ComputeClusterResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComputeClusterCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public ComputeClusterCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.ComputeCluster;

        public override async Task<ComputeClusterResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A single v1 list, fetched page by page. The path is relative to the version prefix
            // passed as the last argument.
            var computeClusters = await GetPaginatedResourceListAsync("/evteto/compute_cluster", progressParameters, cancellationToken, "/api/v1");
            
            return new ComputeClusterResponse
            {
                ComputeClusters = computeClusters,
            };
        }

    }
}
