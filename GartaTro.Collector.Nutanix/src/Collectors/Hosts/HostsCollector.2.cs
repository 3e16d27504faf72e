/*
 * Collects host records, optional per-host metric statistics and failover clusters, and returns
 * them together in a HostsResponse. InvokeAsync runs the steps in order because the stats step
 * needs host UUIDs taken from the first step's list. Stats requests run as one concurrent task per
 * host and metric dictionary. Their results go into a thread-safe bag and are merged per host at
 * the end. Each step runs inside HandleExceptionAsync with a Warning status, and
 * GetTotalActiveEndpoints counts the enabled endpoints for progress totals.
 */
namespace GartaTro.Collector.Nutanix.Collectors.Hosts;

using Clients;
using Configurations;
using Models;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Utilities;
using Utilities.Extensions;
using Utilities.Logging;
using Utilities.Progress;
using Utilities.Status;

/// <summary>Hosts collector.</summary>
/// <seealso cref="CollectorBase{HostsResponse}"/>
public class HostsCollector(Config config, ILogger logger, IClientFactory clientFactory) : CollectorBase<HostsResponse>(config, logger, clientFactory) {
    ///<inheritdoc/>
    public override ResourceType ResourceType => NutanixResourceType.Hosts;

    ///<inheritdoc/>
    public override async Task<HostsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken) {
        var hostsInformation = IsEnabled(Endpoints.HostsEndpoint) ? await GetHostsAsync(progressParameters, cancellationToken) : null;
        // Stats need three things: the stats endpoint enabled, collectStats true and a host list,
        // which is non-null only when the hosts endpoint is enabled. The UUIDs passed on are
        // extracted from those host records.
        var hostsStats = IsEnabled(Endpoints.HostsStatsEndpoint) && hostsInformation != null && collectStats ? await GetStatsAsync(hostsInformation.ExtractUuid(), progressParameters, cancellationToken) : null;
        // Failover clusters do not use the host list, so they are fetched whenever their own
        // endpoint is enabled.
        var failoverCluster = IsEnabled(Endpoints.HostsFailoverClusterEndpoint) ? await GetFailoverClusters(progressParameters, cancellationToken) : null;

        return new HostsResponse() {
            Hosts = hostsInformation,
            Stats = hostsStats,
            FailoverClusters = failoverCluster
        };
    }


    /// <summary>Gets hosts information.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task.</returns>
    async Task<List<JObject>> GetHostsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken) {
        // The empty list stays as the result if the wrapped call stops before assigning, so the
        // stats step still gets a non-null list.
        var jObjectResult = new List<JObject>();

        await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

            ReportProgress(progressParameters);
            // The configured page filter lets the host list be requested in pages through
            // CallApiWithPaginationAsync.
            var prameters = GetQueryParameters(Endpoints.HostsEndpoint, Config.PageCountPaginationFilter);
            jObjectResult = await ClientFactory.CallApiWithPaginationAsync($"{NutanixAgent.API}{Endpoints.HostsEndpoint}", prameters, cancellationToken);
            Logger.Log(LogLevel.Debug, $"{Endpoints.HostsEndpoint} {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
            logger.Completed(jObjectResult.Count);
        }, null).ConfigureAwait(false);

        return jObjectResult;
    }

    /// <summary>Gets stats.</summary>
    /// <param name="ids">The identifiers.</param>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The stats.</returns>
    async Task<List<Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken) {
        // A ConcurrentBag is used because the request tasks below add results from several threads
        // at once.
        var stats = new ConcurrentBag<InnerStats>();
        var taskList = new List<Task>();

        await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats).");

            ReportProgress(progressParameters, " (Stats)");
            // Builds one query dictionary per metric, and each one is sent once for every host.
            var queryParams = CreateMetricsDictionaries(Endpoints.HostsStatsEndpoint);

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () => {
                foreach (var id in ids) {
                    foreach (var metric in queryParams) {
                        // Starts one task per host and metric pair; for example, 3 hosts and 4
                        // metric dictionaries start 12 requests that run concurrently.
                        taskList.Add(Task.Run(async () => {
                            // Each request has its own HandleExceptionAsync wrapper, so an error
                            // is handled inside that task instead of for the whole batch.
                            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () => {
                                // The host UUID fills the {uuid} placeholder in the endpoint path.
                                var stat = await ClientFactory.CallApiAsync($"{NutanixAgent.API}{Endpoints.HostsStatsEndpoint.Replace("{uuid}", id)}", cancellationToken, metric).To<InnerStats>();
                                // Tagging each result with its host UUID lets the later merge
                                // group responses from different metrics under the same host.
                                stat.OriginUuid = id;
                                stats.Add(stat);
                                Logger.Log(LogLevel.Debug, $"{Endpoints.HostsStatsEndpoint} {JsonConvert.SerializeObject(stat)}.");
                            }, null).ConfigureAwait(false);
                        }, cancellationToken));
                    }
                }

                // Waits for every queued request before the count and merge below read the bag.
                await Task.WhenAll(taskList);
            }, null).ConfigureAwait(false);

            // Completed receives the total of Stats_Specific_Responses across all results, not the
            // number of requests sent.
            logger.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
        }, null).ConfigureAwait(false);

        // Runs after the handlers, so whatever results reached the bag are still converted and
        // merged per host.
        return stats
            .ToList()
            .ConvertStats()
            .MergeStatsByUUid();
    }

    /// <summary>Gets failover clusters.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task.</returns>
    async Task<List<JObject>> GetFailoverClusters(ProgressParameters progressParameters, CancellationToken cancellationToken) {
        var jObjectResult = new List<JObject>();

        await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (Failover Clusters).", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Failover Clusters).");

            ReportProgress(progressParameters, " (Failover Clusters)");
            var queryParams = GetQueryParameters(Endpoints.HostsFailoverClusterEndpoint, null);
            // Makes one unpaginated call and converts the response into a list of objects.
            jObjectResult = await ClientFactory.CallApiAsync($"{NutanixAgent.API}{Endpoints.HostsFailoverClusterEndpoint}", cancellationToken, queryParams).ToJObjectList();
            Logger.Log(LogLevel.Debug, $"{Endpoints.HostsFailoverClusterEndpoint} {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
            logger.Completed(jObjectResult.Count);
        }, null).ConfigureAwait(false);

        return jObjectResult;
    }

    /// <summary>The total active endpoints.</summary>
    /// <returns>An int.</returns>
    [ExcludeFromCodeCoverage]
    public override int GetTotalActiveEndpoints() {
        // Counts each enabled endpoint, giving 0 to 3; for example, hosts and failover clusters
        // enabled with stats disabled gives 2. The stats endpoint is counted whenever it is
        // enabled, even though InvokeAsync also needs collectStats and a host list before calling
        // it.
        var total = 0;
        total += IsEnabled(Endpoints.HostsEndpoint) ? 1 : 0;
        total += IsEnabled(Endpoints.HostsStatsEndpoint) ? 1 : 0;
        total += IsEnabled(Endpoints.HostsFailoverClusterEndpoint) ? 1 : 0;

        return total;
    }
}
