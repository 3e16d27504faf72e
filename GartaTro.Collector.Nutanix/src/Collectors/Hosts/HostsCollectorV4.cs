/*
 * Collects hosts and per-host statistics from the v4.1 cluster management API, ignoring endpoint
 * enablement; the statistics step runs only when collectStats is true. The host list is fetched with
 * pagination first. Each host's extId and cluster UUID then address a stats request that runs one
 * at a time, using query parameters built from the injected time provider. Stats are returned in a
 * dictionary keyed by host extId plus an "-AVG" suffix, alongside the raw host objects.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.Hosts
{
    public class HostsCollectorV4 : CollectorBase<HostsListResponseV4>
    {
        /// <summary>
        /// Used only to build the stats query parameters, which keeps their time-dependent values
        /// controllable from outside.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        public HostsCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider)
            : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public override ResourceType ResourceType => NutanixResourceType.Hosts;

        public override async Task<HostsListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // The stats step depends on this list; if hosts come back empty, the stats dictionary
            // is empty too.
            var hosts = await GetHostsListV4Async(progressParameters, cancellationToken);
            var statsDict = collectStats ? await GetStatsAsync(hosts, progressParameters, cancellationToken) : new Dictionary<string, JObject>();

            return new HostsListResponseV4
            {
                Hosts = hosts,
                HostsStats = statsDict
            };
        }

        private async Task<List<JObject>> GetHostsListV4Async(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var hostsList = new List<JObject>();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (V4).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (V4)."))
                {
                    ReportProgress(progressParameters, "");
                    // Merges only the configured page-count filter, with no endpoint-specific
                    // parameters on top.
                    var queryParams = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter, null);
                    hostsList = await ClientFactory.CallApiWithPaginationAsync("/api/clustermgmt/v4.1" + "/config/hosts", queryParams, cancellationToken);
                    Logger.Log(LogLevel.Debug, $"{"/config/hosts"} returned {hostsList.Count} hosts.");
                    loggerScope.Completed(hostsList.Count);
                }
            }).ConfigureAwait(false);

            return hostsList;
        }

        private async Task<Dictionary<string, JObject>> GetStatsAsync(List<JObject> hostsList, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var statsDict = new Dictionary<string, JObject>();

            // The whole host loop is inside one exception handler, so an exception from one host's
            // call or parse ends the loop. Entries already added to statsDict are kept and
            // returned.
            await HandleExceptionAsync($"Error gathering host stats (V4).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting host stats (V4)."))
                {
                    ReportProgress(progressParameters, " (Stats)");
                    // Built once and reused for every host's request, so all hosts share the same
                    // query parameters.
                    var queryParams = QueryParameterHelper.GetStatsQueryParams(_dateTimeProvider);

                    foreach (var host in hostsList)
                    {
                        var hostExtId = host["extId"]?.ToString();
                        var clusterUuid = host["cluster"]?["uuid"]?.ToString();

                        // Hosts lacking either an extId or a cluster UUID are skipped with no log
                        // entry, so they get no stats entry.
                        if (!string.IsNullOrEmpty(hostExtId) && !string.IsNullOrEmpty(clusterUuid))
                        {
                            // Fetch AVG stats
                            var statsEndpoint = "/api/clustermgmt/v4.1" + string.Format("/stats/clusters/{0}/hosts/{1}", clusterUuid, hostExtId);
                            // Requests run one after another, each awaited before the next host,
                            // unlike the parallel fan-out in the v2.0 collector.
                            var response = await ClientFactory.CallApiAsync(statsEndpoint, cancellationToken, queryParams);
                            
                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                var statsResponse = JObject.Parse(content);
                                // Stores the "data" member under a key such as "h1-AVG" for host
                                // extId "h1". The value is null when "data" is absent or not an
                                // object, and a repeated extId overwrites the earlier entry.
                                statsDict[hostExtId + "-AVG"] = statsResponse["data"] as JObject;
                                Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for host {hostExtId}.");
                            }
                            else
                            {
                                // A non-success status leaves this host out of the dictionary and
                                // lets the loop continue with the next host.
                                Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for host {hostExtId}. Status: {response.StatusCode}");
                            }
                        }
                    }
                    // Counts dictionary entries, which is the number of hosts with successful
                    // responses, not the number of hosts.
                    loggerScope.Completed(statsDict.Count);
                }
            }).ConfigureAwait(false);

            return statsDict;
        }

        public override int GetTotalActiveEndpoints()
        {
            // A fixed count, because this collector ignores endpoint enablement.
            return 2; // V4 hosts list + stats
        }
    }
}
