/*
 * Gathers fileset data in a chain where each step feeds the next. The paginated /fileset summary
 * gives ids for per-fileset detail and missed-snapshot requests. The detail records give snapshot
 * ids for per-snapshot requests, and those snapshot records go to the base class for storage
 * statistics. All requests are awaited in sequence, and the five lists are returned together in a
 * FileSetResponse.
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
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.FileSets
{
    public class FileSetCollector : CollectorBase<FileSetResponse>
    {
        public FileSetCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.FileSets;

        public override async Task<FileSetResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> fileSetSummary = await GetPaginatedResourceListAsync("/fileset", progressParameters, cancellationToken);

            List<JObject> fileSetsDetail = await GetFileSet(fileSetSummary, progressParameters, cancellationToken);

            // This step uses only the summary ids, so it does not depend on the detail fetch above
            // it.
            List<JObject> missedSnapshots = await GetMissedFileSetSnapshots(fileSetSummary, progressParameters, cancellationToken);

            // Snapshot ids are read from the detail records, not from the summary, so this must
            // run after GetFileSet.
            List<JObject> snapshots = await GetFileSetSnapshots(fileSetsDetail, progressParameters, cancellationToken);

            // Storage statistics are taken from the snapshot records fetched just above, so this
            // must stay last.
            List<JObject> snapshotsStorageStats = await GetSnapshotStorageStats(snapshots, progressParameters, cancellationToken);

            return new FileSetResponse
            {
                FileSets = fileSetSummary,
                FileSetsDetail = fileSetsDetail,
                MissedSnapshots = missedSnapshots,
                Snapshots = snapshots,
                SnapshotsStorageStats = snapshotsStorageStats
            };
        }

        private async Task<List<JObject>> GetFileSet(List<JObject> fileSetSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(fileSetSummary);

            return await GetResourceListAsync(ids, "/fileset/{id}", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Flattens the "snapshots" arrays of all records into one sequence of their "id" values.
        /// For one fileset with snapshots a and b and another with none, it yields a, b. A snapshot
        /// entry without "id" contributes null. The query is deferred and runs only when the caller
        /// enumerates it.
        /// </summary>
        private IEnumerable<string> GetSnapShotIdsForResource(List<JObject> rawData)
        {
            // Records with no "snapshots" array are dropped first, because SelectMany throws on a
            // null inner sequence.
            return rawData
                .Where(c => c.Value<JArray>("snapshots") != null)
                .SelectMany(c => c.Value<JArray>("snapshots"))
                .Select(x => x.Value<string>("id"));
        }

        private async Task<List<JObject>> GetFileSetSnapshots(List<JObject> fileSetSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetSnapShotIdsForResource(fileSetSummary);

            return await GetResourceListAsync(ids, "/fileset/snapshot/{id}", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Reuses the summary ids with the id-list overload of the paginated reader and the
        /// "/fileset/{id}/missed_snapshot" template.
        /// </summary>
        private async Task<List<JObject>> GetMissedFileSetSnapshots(List<JObject> fileSetSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(fileSetSummary);

            return await GetPaginatedResourceListAsync(ids, "/fileset/{id}/missed_snapshot", progressParameters, cancellationToken);
        }
    }
}
