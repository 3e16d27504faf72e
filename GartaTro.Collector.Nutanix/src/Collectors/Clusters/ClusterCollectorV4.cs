/*
 * Collects cluster inventory through the v4.1 cluster management API in three passes run one after
 * another: a paginated list of clusters, then one statistics request (only when collectStats is
 * true) and one rackable-unit request for each cluster in that list. Both per-cluster passes read
 * each cluster's extId and skip clusters that IsPrismCentralCluster flags, so the list must be
 * fetched before either of them.
 * Each pass runs inside HandleExceptionAsync with a warning status and fills a local collection,
 * which it returns afterwards. InvokeAsync packs the three results into one ClusterListResponseV4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Constants;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.Clusters
{
    public class ClusterCollectorV4 : CollectorBase<ClusterListResponseV4>
    {
        /// <summary>
        /// Passed to QueryParameterHelper.GetStatsQueryParams when the stats query parameters are
        /// built; nothing else in the class reads it.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        public ClusterCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider) : base(config,
            logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public override ResourceType ResourceType => NutanixResourceType.Cluster;

        public override async Task<ClusterListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats,
            CancellationToken cancellationToken)
        {
            // The list must come first because both later passes iterate over it; an empty list
            // gives empty stats and rackable-unit dictionaries without any further requests.
            var clusters = await GetClusterListV4Async(progressParameters, cancellationToken);
            var clusterStats = collectStats
                ? await GetStatsAsync(clusters, progressParameters, cancellationToken)
                : new Dictionary<string, JObject>();
            var rackableUnits = await GetRackableUnitsAsync(clusters, progressParameters, cancellationToken);

            return new ClusterListResponseV4
            {
                Clusters = clusters, ClusterStats = clusterStats, RackableUnits = rackableUnits
            };
        }

        private async Task<List<JObject>> GetClusterListV4Async(ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            // Starts empty so that, if HandleExceptionAsync returns before the delegate reaches
            // the assignment, the caller gets an empty list instead of null.
            List<JObject> clusterList = new(); // initialize as empty list

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (V4).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (V4).");
                ReportProgress(progressParameters, "");
                // Both ClientFactory and ClientFactoryV4 write the advancing page number back into
                // the dictionary they are given while paging, so this dictionary is changed by the
                // call below.
                var modifiedQueryParams = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter);

                // With ClientFactory or ClientFactoryV4, this returns only after the number of
                // collected entities reaches the total in the first page's metadata or a page comes
                // back empty, and a failed page throws out of the delegate.
                clusterList = await ClientFactory.CallApiWithPaginationAsync("/api/clustermgmt/v4.1/config/clusters", modifiedQueryParams,
                    cancellationToken);

                Logger.Log(LogLevel.Debug, $"/config/clusters returned {clusterList.Count} clusters.");

                loggerScope.Completed(clusterList.Count);
            }).ConfigureAwait(false);

            return clusterList;
        }

        /// <summary>
        /// Keys each cluster's average statistics by extId plus the suffix -AVG, so cluster "c1" is
        /// stored under "c1-AVG".
        /// </summary>
        private async Task<Dictionary<string, JObject>> GetStatsAsync(IEnumerable<JObject> clusterList,
            ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync("Error gathering cluster stats (V4).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting cluster stats (V4).");
                ReportProgress(progressParameters, " (Stats)");

                // Built once and reused for every cluster, so all clusters are queried with the
                // same parameters.
                var queryParams = QueryParameterHelper.GetStatsQueryParams(_dateTimeProvider);

                foreach (var cluster in clusterList)
                {
                    // A missing extId gives null, and the cluster is skipped because no
                    // per-cluster URI can be built without it.
                    var extId = cluster["extId"]?.ToString();

                    // Prism Central clusters are skipped
                    if (!string.IsNullOrEmpty(extId) && !IsPrismCentralCluster(cluster))
                    {
                        var uri = "/api/clustermgmt/v4.1/stats/clusters/" + extId;
                        // With ClientFactory or ClientFactoryV4, a failed call throws and leaves
                        // the foreach, so clusters later in the list get no stats entry.
                        using var response = await ClientFactory.CallApiAsync(uri, cancellationToken, queryParams);

                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var responseObject = JObject.Parse(responseContent);

                            var statsArray = responseObject["data"];
                            // The as cast stores null when data is missing or is not a JSON
                            // object, for example an array; the key is still added and counted in
                            // the completion log.
                            statsDict[extId + "-AVG"] = statsArray as JObject;

                            Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for cluster {extId}.");
                        }
                        else
                        {
                            Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for cluster {extId}. Status: {response.StatusCode}");
                        }
                    }
                }

                loggerScope.Completed(statsDict.Count);
            }).ConfigureAwait(false);

            return statsDict;
        }

        /// <summary>
        /// True only when config.clusterFunction is a JSON array holding an element equal to
        /// PRISM_CENTRAL, ignoring case. A missing config, a missing or non-array clusterFunction,
        /// or null elements give false; for example ["AOS", "prism_central"] gives true.
        /// </summary>
        private static bool IsPrismCentralCluster(JObject cluster)
        {
            var clusterFunction = cluster["config"]?["clusterFunction"] as JArray;

            return clusterFunction?.Any(f => f?.ToString().Equals("PRISM_CENTRAL", StringComparison.OrdinalIgnoreCase) == true) == true;
        }

        /// <summary>
        /// Follows the same loop as GetStatsAsync, but it sends no query parameters and stores each
        /// cluster's data under its bare extId.
        /// </summary>
        private async Task<Dictionary<string, JArray>> GetRackableUnitsAsync(IEnumerable<JObject> clusterList,
            ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var rackableUnitsDict = new Dictionary<string, JArray>();

            await HandleExceptionAsync("Error gathering cluster rackable units (V4).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting cluster rackable units (V4).");
                ReportProgress(progressParameters, " (Rackable Units)");

                foreach (var cluster in clusterList)
                {
                    var extId = cluster["extId"]?.ToString();

                    // skip Prism Central clusters
                    if (!string.IsNullOrEmpty(extId) && !IsPrismCentralCluster(cluster))
                    {
                        // For extId "c1" this builds
                        // /api/clustermgmt/v4.1/config/clusters/c1/rackable-units.
                        var uri = "/api/clustermgmt/v4.1" + string.Format(
                            "/config/clusters/{0}/rackable-units", extId
                        );
                        using var response = await ClientFactory.CallApiAsync(uri, cancellationToken);

                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var responseObject = JObject.Parse(responseContent);
                            var rackableUnitsArray = responseObject["data"];
                            // A data value that is not an array is stored as null under the extId.
                            rackableUnitsDict[extId] = rackableUnitsArray as JArray;

                            Logger.Log(LogLevel.Debug, $"Successfully retrieved rackable units for cluster {extId}.");
                        }
                        else
                        {
                            Logger.Log(LogLevel.Warning, $"Failed to retrieve rackable units for cluster {extId}. Status: {response.StatusCode}");
                        }
                    }
                }

                loggerScope.Completed(rackableUnitsDict.Count);
            }).ConfigureAwait(false);

            return rackableUnitsDict;
        }

        /// <summary>
        /// Counts each distinct endpoint once rather than once per cluster, so the value stays 3
        /// however many clusters exist.
        /// </summary>
        public override int GetTotalActiveEndpoints()
        {
            const int baseEndpoints = 3; // GetCluster, GetRackableUnits, GetStats

            // No additional endpoints for V4
            return baseEndpoints; 
        }
    }
}
