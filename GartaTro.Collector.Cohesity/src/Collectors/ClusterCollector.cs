/*
 * Defines the cluster collector, which gathers cluster-wide resources under the name "Clusters".
 * Collect lazily yields one task per resource, always in the same order. Each task pairs a
 * resource label with an endpoint path and goes through the base class's GetResource. Alerts go
 * through a helper so their request can carry a query parameter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;

namespace GartaTro.Collector.Cohesity.Collectors {
    public class ClusterCollector : CollectorBase {

        public ClusterCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) 
            : base(config, logger, cohesityConnector) { }

        public override string Collector => "Clusters";

        /// <summary>
        /// Each yield runs one GetResource call, and only when the consumer moves to that item.
        /// Reordering the lines changes the order in which tasks are produced.
        /// </summary>
        public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken) {
            yield return GetResource("Cluster", "/cluster", progressParameters, cancellationToken);
            yield return GetResource("Nodes", "/nodes", progressParameters, cancellationToken);
            yield return GetResource("LicenseUsage", "/licenseUsage", progressParameters, cancellationToken);
            // Alerts is fourth in the sequence, and it is the only request here that adds query
            // parameters.
            yield return GetAlerts(progressParameters, cancellationToken);
            yield return GetResource("Apps", "/apps", progressParameters, cancellationToken);
            yield return GetResource("AppSettings", "/cluster/appSettings", progressParameters, cancellationToken);
            yield return GetResource("ViewBoxs", "/viewBoxes", progressParameters, cancellationToken);
            yield return GetResource("Views", "/views", progressParameters, cancellationToken);
            yield return GetResource("Partitions", "/clusterPartitions", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Builds the single query pair maxAlerts=1000 and passes it as GetResource's optional last
        /// argument. The connector encodes it into the request URL, for example
        /// /alerts?maxAlerts=1000.
        /// </summary>
        private Task<CollectorResponse> GetAlerts(ProgressParameters progressParameters, CancellationToken cancellationToken) {
            var queryParams = new Dictionary<string, string>
            {
                ["maxAlerts"] = "1000"
            };
            return GetResource("Alerts", "/alerts", progressParameters, cancellationToken, queryParams);
        }

    }
}
