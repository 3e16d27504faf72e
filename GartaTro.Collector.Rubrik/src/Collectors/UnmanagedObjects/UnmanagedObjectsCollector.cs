/*
 * Collects unmanaged objects through GetAPIReponseListAsync, which returns a wrapper whose Data
 * member holds the records. Object ids from that data drive a paginated snapshot call for each
 * object. The snapshots then feed the storage stats step. The reader object list is fetched on its
 * own and uses no ids. Only the Data lists and the two derived lists go into the response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Collectors;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models.UnmanagedObjects;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;

namespace GartaTro.Collector.Rubrik.Collectors.UnmanagedObjects
{
    public class UnmanagedObjectsCollector : CollectorBase<UnmanagedObjectsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnmanagedObjectsCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public UnmanagedObjectsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }
        public override ResourceType ResourceType => RubrikResourceType.UnmanagedObjects;

        public override async Task<UnmanagedObjectsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var unmanagedObjects = await GetAPIReponseListAsync("/unmanaged_object", progressParameters, cancellationToken, "/api/v1");
            // Only the Data records are passed on; any other members of the wrapper are not used.
            var snapshots = await GetUnmanagedObjectsSnapshots(unmanagedObjects.Data, progressParameters, cancellationToken);
            // Independent of the object list; placed between the snapshot and stats steps only by
            // sequential awaiting.
            var readers = await GetAPIReponseListAsync("/unmanaged_object/reader_object", progressParameters, cancellationToken, "/api/v1");
            // Must follow the snapshot step, since the stats come from those snapshot records.
            var snapshotStorageStats = await GetSnapshotStorageStats(snapshots, progressParameters, cancellationToken);
            
            return new UnmanagedObjectsResponse
            {
                UnmanagedObjects = unmanagedObjects.Data,
                UnmanagedObjectsSnapshots = snapshots,
                UnmanagedObjectsReaders = readers.Data,
                UnmanagedObjectsSnapshotsStorageStats = snapshotStorageStats
            };
        }

        /// <summary>
        /// Get the snapshots for unmanaged objects
        /// </summary>
        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetUnmanagedObjectsSnapshots(List<Newtonsoft.Json.Linq.JObject> databasesSummary, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // The parameter named databasesSummary holds the unmanaged object records from
            // InvokeAsync, so these are object ids.
            var resources = GetIdsForResource(databasesSummary);
            return await GetPaginatedResourceListAsync(resources, "/unmanaged_object/{id}/snapshot", progressParameters, cancellationToken, "/api/v1");
        }
    }
}
