/*
 * Collects volume groups from the paginated summary list. Two helpers each take ids from that
 * summary: one for a detail record per group and one for a paginated snapshot list per group. A
 * global snapshot mount list needs no ids. The snapshots then feed the storage stats step, so that
 * step must run last. Every step is awaited in turn.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;

namespace GartaTro.Collector.Rubrik.Collectors.VolumeGroups
{
    public class VolumeGroupsCollector : CollectorBase<VolumeGroupsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeGroupsCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public VolumeGroupsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.VolumeGroups;

        public override async Task<VolumeGroupsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var volumeGroupSummary = await GetPaginatedResourceListAsync("/volume_group", progressParameters, cancellationToken, "/api/v1");
            // GetVolumeGroup and GetSnapshots each build their own id list from the same summary,
            // so the ids are taken twice.
            var volumeGroupsDetail = await GetVolumeGroup(volumeGroupSummary, progressParameters, cancellationToken);
            var volumeGroupsSnapshots = await GetSnapshots(volumeGroupSummary, progressParameters, cancellationToken);
            // The mount list does not depend on the summary and could move without changing its
            // data.
            var volumeGroupSnapshotMounts = await GetPaginatedResourceListAsync("/volume_group/snapshot/mount", progressParameters, cancellationToken, "/api/v1");
            // Needs volumeGroupsSnapshots, so it must stay after GetSnapshots.
            var volumeGroupsSnapshotStorageStats = await GetSnapshotStorageStats(volumeGroupsSnapshots, progressParameters, cancellationToken);
            return new VolumeGroupsResponse
            {
                VolumeGroupSummary = volumeGroupSummary,
                VolumeGroupsDetail = volumeGroupsDetail,
                VolumeGroupsSnapshots = volumeGroupsSnapshots,
                VolumeGroupsSnapshotMounts = volumeGroupSnapshotMounts,
                VolumeGroupsSnapshotStorageStats = volumeGroupsSnapshotStorageStats
            };
        }

        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetVolumeGroup(List<Newtonsoft.Json.Linq.JObject> volumeGroupSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var resourceIds = GetIdsForResource(volumeGroupSummary);

            // Non-paginated: one detail request per volume group id.
            return await GetResourceListAsync(resourceIds, "/volume_group/{id}", progressParameters, cancellationToken , "/api/v1");
        }

        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetSnapshots(List<Newtonsoft.Json.Linq.JObject> volumeGroupSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var resourceIds = GetIdsForResource(volumeGroupSummary);

            // Paginated, unlike the detail call, so each group's snapshots may span several pages.
            return await GetPaginatedResourceListAsync(resourceIds, "/volume_group/{id}/snapshot", progressParameters, cancellationToken,  "/api/v1");
        }
    }
}
