/*
 * Fetches two paginated lists from the v1 API, one after the other: the host records and the
 * hierarchy export. Neither request uses the other's result, so they are linked only by running in
 * sequence with the same progress parameters and cancellation token. Both lists are returned
 * together in one response object, and no per-host follow-up requests are made.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using static GartaTro.Collector.Rubrik.Collectors.RubrikResourceType;

namespace GartaTro.Collector.Rubrik.Collectors.EvteTo
{
    /// <summary>
    /// Collects ESXi hosts and the exported EvteTo hierarchy.
    /// </summary>
    public class EvtetoHostCollector : CollectorBase<EvtetoHostResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvtetoHostCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public EvtetoHostCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        /// <summary>
        /// Resolves through the static using of RubrikResourceType, so this returns the same shared
        /// EvteToHosts instance that other code would reach as RubrikResourceType.EvteToHosts.
        /// </summary>
        public override ResourceType ResourceType => EvteToHosts;

        public override async Task<EvtetoHostResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var evtetoHosts = await GetPaginatedResourceListAsync("/evteto/host", progressParameters, cancellationToken, "/api/v1");
            // Awaited only after the host list is complete, but it takes no ids from it; moving it
            // before the host call would not change what either request fetches.
            var evtetoHierarchy = await GetPaginatedResourceListAsync("/evteto/hierarchy/export", progressParameters, cancellationToken, "/api/v1");
            
            // Both lists go into the response as returned; nothing here filters, joins or checks
            // them.
            return new EvtetoHostResponse
            {
                EvtetoHosts = evtetoHosts,
                EvtetoHierarchy = evtetoHierarchy
            };
        }
    }
}
