/*
 * Gathers HDFS directory data in a chain. The paginated /hdfs list gives ids for per-directory
 * detail and missed-snapshot requests. The detail records give snapshot ids for per-snapshot
 * requests. The base class's storage-statistics pass is run on the detail records. Requests are
 * awaited one at a time in the order written, and the five lists are returned in an HdfsResponse.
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

namespace GartaTro.Collector.Rubrik.Collectors.HDFS
{
    public class HdfsCollector : CollectorBase<HdfsResponse>
    {
        public HdfsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.HDFS;

        public override async Task<HdfsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> hdfsDirectoryInformation = await GetPaginatedResourceListAsync("/hdfs", progressParameters, cancellationToken);

            List<JObject> hdfsDirectoryInformationDetail = await GetHDFSDirectoryInformationDetail(hdfsDirectoryInformation, progressParameters, cancellationToken);

            // This step needs only the directory list, so its place relative to the detail fetch
            // does not matter.
            List<JObject> hdfsDirectoryMissedSnapshotsDetail = await GetHDFSMissedSnapshots(hdfsDirectoryInformation, progressParameters, cancellationToken);

            // This step must follow the detail fetch, since snapshot ids are read from the detail
            // records rather than from the /hdfs list.
            List<JObject> hdfsDirectorySnapshotsDetail = await GetHDFSSnapshotDetail(hdfsDirectoryInformationDetail, progressParameters, cancellationToken);

            // The base class receives the directory detail records here, not the snapshot records
            // from the line above.
            List<JObject> hdfsDirectorySnapshotsStorageStats = await GetSnapshotStorageStats(hdfsDirectoryInformationDetail, progressParameters, cancellationToken);

            return new HdfsResponse
            {
                HDFSDirectoryInformation = hdfsDirectoryInformation,
                HDFSDirectoryInformationDetail = hdfsDirectoryInformationDetail,
                HDFSDirectoryMissedSnapshotsDetail = hdfsDirectoryMissedSnapshotsDetail,
                HDFSDirectorySnapshotsDetail = hdfsDirectorySnapshotsDetail,
                HDFSDirectorySnapshotsStorageStats = hdfsDirectorySnapshotsStorageStats
            };
        }

        /// <summary>
        /// Turns the directory list into ids and passes them, with the "/hdfs/{id}" template, to
        /// the base class's per-id reader.
        /// </summary>
        private async Task<List<JObject>> GetHDFSDirectoryInformationDetail(List<JObject> hdfsDirectoryInformation, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(hdfsDirectoryInformation);

            return await GetResourceListAsync(ids, "/hdfs/{id}", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Uses the same directory ids as the detail fetch, but through the paginated id-list
        /// overload with the "/hdfs/{id}/missed_snapshot" template.
        /// </summary>
        private async Task<List<JObject>> GetHDFSMissedSnapshots(List<JObject> hdfsDirectoryInformation, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            IEnumerable<string> ids = GetIdsForResource(hdfsDirectoryInformation);

            return await GetPaginatedResourceListAsync(ids, "/hdfs/{id}/missed_snapshot", progressParameters, cancellationToken);
        }

        /// <summary>
        /// Collects the "id" of every entry in each record's "snapshots" array. Records without
        /// that array are skipped, since SelectMany throws on a null inner sequence. Unlike the
        /// fileset collector's version, ToList evaluates the query here, when called, rather than
        /// later when the ids are consumed. An empty input gives an empty list, and an entry
        /// without "id" adds a null.
        /// </summary>
        private List<string> GetSnapShotIdsForResource(List<JObject> rawData)
        {
            List<string> ids = rawData
                .Where(c => c.Value<JArray>("snapshots") != null)
                .SelectMany(c => c.Value<JArray>("snapshots"))
                .Select(x => x.Value<string>("id"))
                .ToList();

            return ids;
        }

        /// <summary>
        /// Takes directory detail records, not the /hdfs list, because the snapshot arrays are read
        /// from them.
        /// </summary>
        private async Task<List<JObject>> GetHDFSSnapshotDetail(List<JObject> hdfsDirectoryInformationDetail, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<string> ids = GetSnapShotIdsForResource(hdfsDirectoryInformationDetail);
            //SnapShot list for /hdfs/snapshot/<Id> various snapshot detail
            return await GetResourceListAsync(ids, "/hdfs/snapshot/{id}", progressParameters, cancellationToken);
        }
    }
}
