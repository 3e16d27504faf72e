/*
 * Collects SQL Server data. The paginated /mssql/db list gives database ids for detail, snapshot
 * and missed-snapshot requests, and the live mount list gives mount ids for mount detail. The
 * other endpoints are read on their own, and the snapshot records then feed the base class's
 * storage-statistics pass. All thirteen results are awaited in order and returned in one
 * MssqlResponse.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Models.MSSQL;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities.Status;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.MSSQL
{
    public class MssqlCollector : CollectorBase<MssqlResponse>
    {
        public MssqlCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.MSSQL;

        public override async Task<MssqlResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> sqlDatabases = await GetPaginatedResourceListAsync("/mssql/db", progressParameters, cancellationToken);
            // Computed once and reused by the detail, snapshot and missed-snapshot requests below.
            IEnumerable<string> ids = GetIdsForResource(sqlDatabases);

            List<JObject> sqlDatabasesAvailabilityGroups = await GetPaginatedResourceListAsync("/mssql/availability_group", progressParameters, cancellationToken);

            List<JObject> sqlInstances = await GetPaginatedResourceListAsync("/mssql/instance", progressParameters, cancellationToken);

            List<JObject> sqlDatabaseLiveMounts = await GetPaginatedResourceListAsync("/mssql/db/mount", progressParameters, cancellationToken);

            // This is the only call here that passes "/api/v2" as the version argument; the others
            // pass none.
            List<JObject> sqlDatabasesLogShipping = await GetPaginatedResourceListAsync("/mssql/db/log_shipping", progressParameters, cancellationToken, "/api/v2");

            // The count and defaults endpoints are read as single JObjects, not lists.
            JObject sqlCounters = await GetResourceAsync("/mssql/db/count", progressParameters, cancellationToken);

            JObject sqlDefaultProperties = await GetResourceAsync("/mssql/db/defaults", progressParameters, cancellationToken);

            List<JObject> sqlDatabasesDetail = await GetResourceListAsync(ids, "/mssql/db/{id}", progressParameters, cancellationToken);

            // Must follow the /mssql/db/mount read, since mount ids come from those records.
            List<JObject> sqlDatabasesLiveMountsDetail = await GetSQLDatabasesLiveMountsDetail(sqlDatabaseLiveMounts, progressParameters, cancellationToken);

            // Snapshots and missed snapshots each page through the database ids with their own
            // "{id}" template.
            List<JObject> sqlDatabasesSnapshots = await GetPaginatedResourceListAsync(ids, "/mssql/db/{id}/snapshot", progressParameters, cancellationToken);

            List<JObject> sqlDatabasesMissedSnapshots = await GetPaginatedResourceListAsync(ids, "/mssql/db/{id}/missed_snapshot", progressParameters, cancellationToken);

            List<JObject> sqlHierarchyDetails = await GetPaginatedResourceListAsync("/mssql/hierarchy/root/descendants", progressParameters, cancellationToken);

            // Storage statistics come from the per-database snapshot records, so this must stay
            // after the snapshot request.
            var sqlDatabasesSnapshotsStorageStats = await GetSnapshotStorageStats(sqlDatabasesSnapshots, progressParameters, cancellationToken);

            return new MssqlResponse {
                SQLDatabases = sqlDatabases,
                SQLDatabasesAvailabilityGroups = sqlDatabasesAvailabilityGroups,
                SQLDatabasesInstances = sqlInstances,
                SQLDatabasesLiveMounts = sqlDatabaseLiveMounts,
                SQLDatabasesLogShipping = sqlDatabasesLogShipping,
                SQLDatabasesCounters = sqlCounters,
                SQLDatabasesDefaultProperties = sqlDefaultProperties,
                SQLDatabasesDetail = sqlDatabasesDetail,
                SQLDatabasesSnapshots = sqlDatabasesSnapshots,
                SQLDatabasesMissedSnapshots = sqlDatabasesMissedSnapshots,
                SQLDatabasesLiveMountsDetail = sqlDatabasesLiveMountsDetail,
                SQLHierarchyDetails = sqlHierarchyDetails,
                SQLDatabasesSnapshotsStorageStats = sqlDatabasesSnapshotsStorageStats,
            };
        }

        /// <summary>
        /// Takes ids from the live mount records, not the database list, and passes them with the
        /// "/mssql/db/mount/{id}" template to the per-id reader.
        /// </summary>
        private async Task<List<JObject>> GetSQLDatabasesLiveMountsDetail(List<JObject> sqlDatabaseLiveMounts, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(sqlDatabaseLiveMounts);

            return await GetResourceListAsync(ids, "/mssql/db/mount/{id}", progressParameters, cancellationToken);
        }
    }

}
