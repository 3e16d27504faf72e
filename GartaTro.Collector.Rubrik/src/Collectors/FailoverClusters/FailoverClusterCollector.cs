/*
 * Reads the failover cluster list through the base class's paginated reader at /failover_cluster
 * and returns it as the only field of a FailoverClustersResponse. The constructor adds nothing
 * beyond passing config, logger and connector to the base class.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.FailoverClusters
{
    public class FailoverClusterCollector : CollectorBase<FailoverClustersResponse>
    {
        public FailoverClusterCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.FailoverCluster;

        public override async Task<FailoverClustersResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Progress parameters and the token pass straight through; nothing else is requested.
            List<JObject> failOverCluster = await GetPaginatedResourceListAsync("/failover_cluster", progressParameters, cancellationToken);

            return new FailoverClustersResponse
            {
                FailoverClusters = failOverCluster,
            };
        }
    }
}
