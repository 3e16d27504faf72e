/*
 * Lists the cluster's storage containers, then fetches average statistics for each one, and
 * returns both together. InvokeAsync runs the list step first because the stats step walks the
 * list it returns. Each step runs inside HandleExceptionAsync with a logger scope and starts from
 * an empty collection. So if the list step fails, it yields an empty list, and the stats loop then
 * makes no calls. Results stay as raw JObject values and are not mapped to typed models.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.StorageContainers
{
    /// <inheritdoc />
    public class StorageContainersCollectorV4 : CollectorBase<StorageContainersListResponseV4>
    { 
        /// <summary>
        /// Used only to build the stats query parameters in GetStatsAsync.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <inheritdoc />
        public StorageContainersCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider) 
            : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        /// <inheritdoc />
        public override ResourceType ResourceType => NutanixResourceType.StorageContainers;

        /// <inheritdoc />
        public override async Task<StorageContainersListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var storageContainers = await GetStorageContainersListAsync(progressParameters, cancellationToken);
            // Stats are fetched only when collectStats is true, and each container in the list
            // then costs one extra request.
            var statsDict = collectStats ? await GetStatsAsync(storageContainers, progressParameters, cancellationToken) : new Dictionary<string, JObject>();

            return new StorageContainersListResponseV4
            {
                StorageContainers = storageContainers,
                StorageContainersStats = statsDict
            };
        }

        private async Task<List<JObject>> GetStorageContainersListAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Created before the guarded block, so a failed call returns this empty list instead
            // of null.
            var storageContainerList = new List<JObject>();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + " (V4).", StatusType.Warning, async () =>
            {
                using (LoggerScope loggerScope = new(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + " (V4)."))
                {
                    ReportProgress(progressParameters, "");
                    
                    // Builds the query parameters from the configured page-count pagination
                    // filter, which the paginated call below then uses.
                    var queryParameters = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter);
                    
                    // The client helper follows the pages and returns all container objects as one
                    // flat list.
                    storageContainerList = await ClientFactory.CallApiWithPaginationAsync("/api/clustermgmt/v4.1/config/storage-containers", queryParameters, cancellationToken);
                    
                    Logger.Log(LogLevel.Debug, $"/config/storage-containers returned {storageContainerList.Count} storage containers.");
                    // The completed count is the number of containers gathered over all pages.
                    loggerScope.Completed(storageContainerList.Count);
                }
            }).ConfigureAwait(false);

            return storageContainerList;
        }

        /// <summary>
        /// Retrieves storage container stats for each container.
        /// </summary>
        /// <param name="storageContainerList">The list of storage containers</param>
        /// <param name="progressParameters">The progress parameters</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>Dictionary with stats for each container</returns>
        private async Task<Dictionary<string, JObject>> GetStatsAsync(List<JObject> storageContainerList, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Entries are added straight to this dictionary. If an exception stops the loop
            // partway, the stats already stored are still returned.
            var statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync("Error gathering storage containers stats (V4).", StatusType.Warning, async () =>
            {
                using (LoggerScope loggerScope = new(Logger, LogLevel.Info, "Collecting storage containers stats (V4)."))
                {
                    ReportProgress(progressParameters, " (Stats)");

                    // Built once and reused for every container request.
                    var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                    foreach (var container in storageContainerList)
                    {
                        // Extract the containerExtId from the V4 container structure
                        var containerId = container["containerExtId"]?.ToString();
                        // Containers with no containerExtId get no request and no dictionary
                        // entry.
                        if (string.IsNullOrEmpty(containerId))
                            continue;

                        var endpoint = $"/api/clustermgmt/v4.1/stats/storage-containers/{containerId}";
                        // Requests run one after another, so the total time grows with the number
                        // of containers.
                        var response = await ClientFactory.CallApiAsync(endpoint, cancellationToken, queryParams);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var statsResponse = JObject.Parse(content);

                            // Extract the "data" field which contains the stats
                            var containerData = statsResponse["data"];

                            // The key adds an "-AVG" suffix, so container "abc" is stored as
                            // "abc-AVG". The indexer overwrites a duplicate id instead of
                            // throwing. If "data" is missing or is not an object, the stored value
                            // is null.
                            statsDict[$"{containerId}-AVG"] = containerData as JObject;
                            Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for storage container {containerId}.");
                        }
                        else
                        {
                            // A failed status is only logged. The container gets no entry and the
                            // loop moves on to the next one.
                            Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for storage container {containerId}. Status: {response.StatusCode}");
                        }
                    }
                    
                    // Counts stored stats entries, so this can be lower than the number of
                    // containers.
                    loggerScope.Completed(statsDict.Count);
                }
            }).ConfigureAwait(false);

            return statsDict;
        }

        /// <inheritdoc />
        public override int GetTotalActiveEndpoints()
        {
            // Fixed at 2 whatever the number of containers, even though the stats step makes one
            // request per container.
            return 2; // Two endpoints: storage-containers list and stats
        }
    }
}
