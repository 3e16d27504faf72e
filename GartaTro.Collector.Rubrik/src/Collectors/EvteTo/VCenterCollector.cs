/*
 * Collects vCenter records in two tiers: first the paginated vCenter summary list, then calls for
 * each vCenter, using ids read from those summaries, for its networks and its hot-add network
 * records. One more list, the hot-add proxy VMs, is fetched without ids. The summary call must
 * come first because both per-vCenter calls depend on its ids. All awaits run in sequence, and the
 * four lists are returned together.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.EvteTo
{
    public class VCenterCollector : CollectorBase<VCenterResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VCenterCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public VCenterCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.VCenter;

        public override async Task<VCenterResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var vCenterSummaryData = await GetPaginatedResourceListAsync("/evteto/vcenter", progressParameters, cancellationToken, "/api/v1");
            // The one id list feeds both calls below; if the summary list is empty, both get an
            // empty id list.
            var ids = GetIdsForResource(vCenterSummaryData);

            // The network data for each vCenter is fetched with the paginated list helper, with
            // the "{id}" placeholder standing for each id.
            var vCenterNetworkInfoData = await GetPaginatedResourceListAsync(ids, "/evteto/vcenter/{id}/networks", progressParameters, cancellationToken, "/api/v1");
            // The same ids feed the non-paginated list helper here, so each hot-add network
            // request is made without the page handling the call above uses.
            var vCenterHotAddNetworkData = await GetResourceListAsync(ids, "/evteto/vcenter/{id}/hotadd/network", progressParameters, cancellationToken, "/api/v1");
            // This list does not depend on the ids, so placing it after the per-id calls only sets
            // when it runs.
            var vCenterHotAddProxyVmInfoData = await GetPaginatedResourceListAsync("/evteto/vcenter/hotadd/vm", progressParameters, cancellationToken, "/api/v1");
            return new VCenterResponse
            {
                VCenterSummaryData = vCenterSummaryData,
                VCenterNetworkInfoData = vCenterNetworkInfoData,
                VCenterHotAddNetworkData = vCenterHotAddNetworkData,
                VCenterHotAddProxyVmInfoData = vCenterHotAddProxyVmInfoData
            };
        }

    }
}
