/*
 * Collects the virtual disk list from the paged REST endpoint and, when requested, per-disk metric
 * stats, and returns both in one response. InvokeAsync fetches the list first, because the stats
 * phase needs the UUIDs taken from it. The stats phase starts one task per disk per metric query,
 * gathers the replies in a concurrent bag, then converts them and merges them by UUID. Each phase,
 * and each single request, runs inside HandleExceptionAsync with a Warning status.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Constants;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.VirtualDisks
{
    public class VirtualDisksCollector : CollectorBase<VirtualDisksResponse>
    {        
        public VirtualDisksCollector(Config config, ILogger logger, IClientFactory clientFactory)
            : base(config, logger, clientFactory) { }

        public override ResourceType ResourceType => NutanixResourceType.VirtualDisks;

        public override async Task<VirtualDisksResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats,
                                                                     CancellationToken cancellationToken)
        {
            // A disabled list endpoint gives null here, and the null also turns off the stats
            // phase below.
            var virtualDisks = IsEnabled(Endpoints.VirtualDisks_GetVirtualDisks)
                ? await GetVirtualDisksAsync(progressParameters, cancellationToken)
                : null;

            // Stats need three things: the stats endpoint enabled, a fetched list and
            // collectStats. The task is awaited in the initializer right away, so the two phases
            // run one after the other.
            var statsTask = (IsEnabled(Endpoints.VirtualDisks_GetStats) && virtualDisks != null && collectStats)
                ? GetStatsAsync(virtualDisks.ExtractUuid(), progressParameters, cancellationToken)
                : null;
           
            return new VirtualDisksResponse
            {
             VirtualDisks = virtualDisks,
             Stats = statsTask != null ? await statsTask : null
            };
        }

        #region Private Methods

        private async Task<List<JObject>> GetVirtualDisksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so it stays empty rather than null if the call inside the
            // handler never assigns it.
            var virtualDisks = new List<JObject>();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + ".",
                                       StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, Utilities.Logging.LogLevel.Info, "Collecting " + ResourceType.Description + "."))
                {
                    ReportProgress(progressParameters);

                    // The endpoint's query parameters are combined with the configured page-count
                    // filter, and the paginated call returns a single list of items.
                    var queryParams = GetQueryParameters(Endpoints.VirtualDisks_GetVirtualDisks, Config.PageCountPaginationFilter);
                    virtualDisks = await ClientFactory.CallApiWithPaginationAsync(Endpoints.BaseUriV2 + Endpoints.VirtualDisks_GetVirtualDisks, queryParams, cancellationToken, true);

                    Logger.Log(Utilities.Logging.LogLevel.Debug, $"{Endpoints.VirtualDisks_GetVirtualDisks} " + string.Join(",", JsonConvert.SerializeObject(virtualDisks)));

                    loggerScope.Completed(virtualDisks.Count);
                }
            }).ConfigureAwait(false);

            return virtualDisks;
        }

        private async Task<List<Stats>> GetStatsAsync(List<string> ids,
                                                      ProgressParameters progressParameters, 
                                                      CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because many Task.Run callbacks add to it at once, while
            // taskList is only touched by the loop that builds it.
            var stats = new ConcurrentBag<InnerStats>();
            var taskList = new List<Task>();

            await HandleExceptionAsync("Error processing the " + ResourceType.Description + " (Stats).",
                                                StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, Utilities.Logging.LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                {
                    ReportProgress(progressParameters, " (Stats)");

                    // One request is made for each dictionary returned here. For example, 10 disks
                    // and 3 dictionaries give 30 parallel requests.
                    var queryParams = CreateMetricsDictionaries(Endpoints.VirtualDisks_GetStats);

                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                    {
                        foreach (var id in ids)
                        {
                            foreach (var metric in queryParams)
                            {
                                // Each request has its own handler so one failing call is handled
                                // alone. The foreach variables are fresh on each pass, so every
                                // task keeps its own id and metric.
                                taskList.Add(Task.Run(() => HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", 
                                                                                 StatusType.Warning, async () =>
                                {
                                    var response = await ClientFactory.CallApiAsync($"{Endpoints.BaseUriV2}" +
                                                                                    $"{Endpoints.VirtualDisks_GetStats.Replace("{uuid}", id)}", cancellationToken, metric)
                                        .To<InnerStats>();

                                    // Tags the reply with its disk UUID, which the merge at the
                                    // end groups on.
                                    response.OriginUuid = id;
                                    stats.Add(response);

                                    Logger.Log(Utilities.Logging.LogLevel.Debug,
                                                $"{Endpoints.VirtualDisks_GetStats} {JsonConvert.SerializeObject(response)}.");
                                }), cancellationToken));
                            }
                        }

                        // All requests must finish before the completion count below reads the
                        // bag.
                        await Task.WhenAll(taskList);
                    }).ConfigureAwait(false);
                    
                    // Counts every specific response across all replies, not the number of disks.
                    loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                }
            }).ConfigureAwait(false);

            // Bag order is not fixed, so results are grouped only by the UUID merge after
            // conversion.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }
        #endregion

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() => (IsEnabled(Endpoints.VirtualDisks_GetVirtualDisks) ? 1 : 0) + (IsEnabled(Endpoints.VirtualDisks_GetStats) ? 1 : 0);
    }
}
