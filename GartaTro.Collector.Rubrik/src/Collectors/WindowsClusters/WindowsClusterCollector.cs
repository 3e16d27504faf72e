/*
 * Fetches the Windows cluster list in one paginated v1 request and returns it in the response,
 * with no ids taken and no follow-up calls.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.WindowsClusters
{
    public class WindowsClusterCollector : CollectorBase<WindowsClustersResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsClusterCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public WindowsClusterCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        /// <summary>
        /// Returns the WindowsCluster entry, whose key is "WindowsCluster" and whose description is
        /// "Windows Clusters".
        /// </summary>
        public override ResourceType ResourceType => RubrikResourceType.WindowsCluster;

        public override async Task<WindowsClustersResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // An empty result still produces a response, with an empty list.
            var windowsClusters = await GetPaginatedResourceListAsync("/windows_cluster", progressParameters, cancellationToken, "/api/v1");
            
            return new WindowsClustersResponse
            {
                WindowsClusters = windowsClusters,
            };
        }

    }
}
