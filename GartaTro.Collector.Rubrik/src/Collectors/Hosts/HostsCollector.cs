/*
 * Collects host data. The paginated /host summary is fetched first, and its ids drive two per-host
 * fetches: volumes through the paginated id-list overload, and detail through the plain per-id
 * reader. The children of the root hierarchy node are read on their own, independent of the
 * summary. The calls are awaited one by one, and the four lists go into a HostsResponse.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.Hosts
{
    public class HostsCollector : CollectorBase<HostsResponse>
    {
        public HostsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.Hosts;

        public override async Task<HostsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> hostsSummaryData = await GetPaginatedResourceListAsync("/host", progressParameters, cancellationToken);
            // Volumes and detail both take ids from the same summary, so their order relative to
            // each other does not matter.
            List<JObject> hostVolumeSummaryData = await GetVolumeHostSummaryData(hostsSummaryData, progressParameters, cancellationToken);
            List<JObject> hostsData = await GetHostData(hostsSummaryData, progressParameters, cancellationToken);
            // This request does not use the summary; it reads the fixed "root" node path.
            List<JObject> hostsHierarchyData = await GetPaginatedResourceListAsync("/host/hierarchy/root/children", progressParameters, cancellationToken);

            return new HostsResponse
            {
                HostSummaryData = hostsSummaryData,
                HostVolumeSummaryData = hostVolumeSummaryData,
                HostsData = hostsData,
                HostsHierarchyData = hostsHierarchyData,
            };
        }

        /// <summary>
        /// Calls GetIdsForResource again rather than sharing ids with GetHostData, then pages
        /// through "/host/{id}/volume".
        /// </summary>
        private async Task<List<JObject>> GetVolumeHostSummaryData(List<JObject> hostsSummaryData, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(hostsSummaryData);

            return await GetPaginatedResourceListAsync(ids, "/host/{id}/volume", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Uses the non-paginated per-id reader with the "/host/{id}" template, one detail object
        /// per host id.
        /// </summary>
        private async Task<List<JObject>> GetHostData(List<JObject> hostsSummaryData, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(hostsSummaryData);

            return await GetResourceListAsync(ids, "/host/{id}", progressParameters, cancellationToken);
        }

    }
}
