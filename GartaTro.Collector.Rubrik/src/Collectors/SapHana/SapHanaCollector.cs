/*
 * Collects SAP HANA data in two tiers. First come the paginated system and database summary lists.
 * Database ids from the summary then drive detail, snapshot and missed-snapshot calls for each
 * database, and the snapshot list feeds the storage stats step. The system list stands alone and
 * supplies no ids. All steps are awaited in turn and returned together.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;

namespace GartaTro.Collector.Rubrik.Collectors.SapHana
{
    public class SapHanaCollector : CollectorBase<SapHanaResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SapHanaCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public SapHanaCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.SapHana;

        public override async Task<SapHanaResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // The system list is used only in the response; no later step reads it.
            var systems = await GetPaginatedResourceListAsync("/sap_hana/system", progressParameters, cancellationToken, "/api/v1");
            var databasesSummary = await GetPaginatedResourceListAsync("/sap_hana/db", progressParameters, cancellationToken, "/api/v1");
            // Ids come from the database summary, not the systems, so every per-database call
            // below depends on this list.
            var ids = GetIdsForResource(databasesSummary);
            // Details use the non-paginated helper, while the snapshot and missed-snapshot calls
            // below use the paginated one.
            var databasesDetail = await GetResourceListAsync(ids, "/sap_hana/db/{id}", progressParameters, cancellationToken, "/api/v1");
            var snapshots = await GetPaginatedResourceListAsync(ids, "/sap_hana/db/{id}/snapshot", progressParameters, cancellationToken, "/api/v1");
            var missedSnapshots = await GetPaginatedResourceListAsync(ids, "/sap_hana/db/{id}/missed_snapshot", progressParameters, cancellationToken, "/api/v1");
            // This must follow the snapshot call, because the storage stats are built from those
            // snapshot records.
            var snapshotStorageStats = await GetSnapshotStorageStats(snapshots, progressParameters, cancellationToken);

            return new SapHanaResponse
            {
                Systems = systems,
                Databases = databasesSummary,
                DatabasesDetail = databasesDetail,
                Snapshots = snapshots,
                MissedSnapshots = missedSnapshots,
                SnapshotStorageStats = snapshotStorageStats
            };

        }
    }
}
