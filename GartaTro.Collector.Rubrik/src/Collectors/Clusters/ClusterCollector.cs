/*
 * Reads the local cluster record from /cluster/me, then its node ids, then, when that record
 * carries an id, its FIPS and encryption settings. The four results go back together in one
 * ClusterResponse. The calls run one after another, and the id from the first call builds the
 * paths of the last two.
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

namespace GartaTro.Collector.Rubrik.Collectors.Clusters
{
    public class ClusterCollector : CollectorBase<ClusterResponse>
    {
        public ClusterCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.Cluster;

        public override async Task<ClusterResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            JObject clusterInformation = await GetResourceAsync("/cluster/me", progressParameters, cancellationToken);

            // Value<string> gives null when the record has no "id" key. The two security requests
            // below check for that.
            string clusterId = clusterInformation.Value<string>("id");

            List<JObject> clusterNodeIds = await GetResourceJObjectAsync("/cluster/me/node_id", progressParameters, cancellationToken);

            // With a null id no request is sent and an empty JObject is used instead. An id of
            // "abc" gives the path "/cluster/abc/security/fips".
            var clusterFipsStatus = clusterId != null ?
                await GetResourceAsync("/cluster/{id}/security/fips".Replace("{id}", clusterId), progressParameters, cancellationToken) : new JObject();

            var clusterEncryption = clusterId != null ?
                await GetResourceAsync("/cluster/{id}/security/encryption".Replace("{id}", clusterId), progressParameters, cancellationToken) : new JObject();

            return new ClusterResponse
            {
                ClusterInformation = clusterInformation,
                ClusterNodeIds = clusterNodeIds,
                ClusterEncryption = clusterEncryption,
                ClusterFipsStatus = clusterFipsStatus
            };
        }
    }
}
