/*
 * Collects host inventory, optional per-host performance statistics and failover cluster data from
 * the v2.0 REST API, each part gated by whether its endpoint is enabled in configuration. Hosts
 * are fetched first because their UUIDs drive the stats requests; failover clusters are fetched
 * independently. The stats step fans out one request per host and metric set in parallel, gathers
 * the results in a thread-safe bag tagged with the host UUID, then merges them per host. Each step
 * runs inside HandleExceptionAsync with Warning status and a logging scope that reports how many
 * items it collected.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Clients;


namespace GartaTro.Collector.Nutanix.Collectors.Hosts
{
    public class HostsCollector : CollectorBase<HostsResponse>
    {
        public HostsCollector(Config config, ILogger logger, IClientFactory clientFactory)
            : base(config, logger, clientFactory) { }

        public override ResourceType ResourceType => NutanixResourceType.Hosts;

        /// <summary>
        /// Stats run only when three conditions hold: the stats endpoint is enabled, the hosts step
        /// ran (so the list is non-null), and the caller asked for stats. Disabled parts come back
        /// as null.
        /// </summary>
        public override async Task<HostsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var hostsInformation = IsEnabled("/hosts") ? await GetHostsAsync(progressParameters, cancellationToken) : null;
            var hostsStats = IsEnabled("/hosts/{uuid}/stats") && hostsInformation != null && collectStats ? await GetStatsAsync(hostsInformation.ExtractUuid(), progressParameters, cancellationToken) : null;
            var failoverClusters = IsEnabled("/hosts/failover_cluster") ? await GetFailoverClusters(progressParameters, cancellationToken) : null;

            return new HostsResponse
            {
                Hosts = hostsInformation,
                Stats = hostsStats,
                FailoverClusters = failoverClusters
            };
        }

        /// <summary>
        /// Uses the paginated call, so the result is every page of hosts combined into one list,
        /// filtered by the configured page-count pagination filter.
        /// </summary>
        private async Task<List<JObject>> GetHostsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so the method returns a list rather than null even when the
            // delegate never assigns a result.
            var jObjectResult = new List<JObject>();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    ReportProgress(progressParameters, "");
                    var queryParams = GetQueryParameters("/hosts", Config.PageCountPaginationFilter);
                    jObjectResult = await ClientFactory.CallApiWithPaginationAsync("/PrismGateway/services/rest/v2.0/hosts", queryParams, cancellationToken);
                    Logger.Log(LogLevel.Debug, $"/hosts {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                    loggerScope.Completed(jObjectResult.Count);
                }
            }).ConfigureAwait(false);

            return jObjectResult;
        }


        /// <summary>
        /// Issues one request for every pair of host UUID and metric set, so 3 hosts and 2 metric
        /// sets give 6 concurrent requests. It waits for all of them, then flattens and merges the
        /// results.
        /// </summary>
        private async Task<List<Models.Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because the Task.Run bodies add to it concurrently. A plain
            // list here could lose entries or corrupt its state.
            var stats = new ConcurrentBag<InnerStats>();

            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                {
                    ReportProgress(progressParameters, " (Stats)");
                    // Each entry of this collection becomes the query parameters of a separate
                    // request for every host.
                    var queryParams = CreateMetricsDictionaries("/hosts/{uuid}/stats");

                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                    {
                        foreach (var id in ids)
                        {
                            foreach (var metric in queryParams)
                            {
                                taskList.Add(Task.Run(async () =>
                                {
                                    // Each request has its own exception handler, so one failing
                                    // host or metric does not cancel its siblings. Only that
                                    // result is missing from the bag.
                                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                                    {
                                        // Substitutes the host UUID into the path template, so
                                        // "abc" yields
                                        // "/PrismGateway/services/rest/v2.0/hosts/abc/stats".
                                        var url = "/PrismGateway/services/rest/v2.0" + "/hosts/{uuid}/stats".Replace("{uuid}", id);
                                        var innerStats = await ClientFactory.CallApiAsync(url, cancellationToken, metric).To<InnerStats>();
                                        // Tags the response with the host it came from, because
                                        // the response is stored without its URL and the later
                                        // merge groups entries by this UUID.
                                        innerStats.OriginUuid = id;
                                        stats.Add(innerStats);
                                        Logger.Log(LogLevel.Debug, $"/hosts/{{uuid}}/stats {JsonConvert.SerializeObject(innerStats)}.");
                                    }).ConfigureAwait(false);

                                }, cancellationToken));
                            }
                        }

                        await Task.WhenAll(taskList);
                    }).ConfigureAwait(false);

                    // Reports the total number of specific stat responses across all returned
                    // entries, not the number of requests.
                    loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                }
            }).ConfigureAwait(false);

            // The bag is snapshotted to a list and passed through ConvertStats and
            // MergeStatsByUUid, which rely on the OriginUuid set on each entry. If every request
            // failed, this works on an empty list.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }

        /// <summary>
        /// Unlike the hosts call, this is a single unpaginated request whose response is converted
        /// into a list of JObjects.
        /// </summary>
        private async Task<List<JObject>> GetFailoverClusters(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var jObjectResult = new List<JObject>();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (Failover Clusters).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Failover Clusters)."))
                {
                    ReportProgress(progressParameters, " (Failover Clusters)");
                    var queryParams = GetQueryParameters("/hosts/failover_cluster");
                    jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/hosts/failover_cluster", cancellationToken, queryParams).ToJObjectList();
                    Logger.Log(LogLevel.Debug, $"/hosts/failover_cluster {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                    loggerScope.Completed(jObjectResult.Count);
                }
            }).ConfigureAwait(false);
            
            return jObjectResult;

        }
        /// <summary>
        /// Counts the enabled endpoints, from 0 to 3. The stats endpoint counts whenever it is
        /// enabled, even if a run skips stats because collectStats is false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            return 0
                + (IsEnabled("/hosts") ? 1 : 0)
                + (IsEnabled("/hosts/{uuid}/stats") ? 1 : 0)
                + (IsEnabled("/hosts/failover_cluster") ? 1 : 0);
        }
    }
}
