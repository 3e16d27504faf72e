/*
 * Collects virtual disk records from the /virtual_disks endpoint and, optionally, per-disk
 * statistics. InvokeAsync first fetches the paginated disk list. It then extracts each disk's UUID
 * and fans out one stats request per UUID and metric query set, gathering results in a thread-safe
 * bag before converting them and merging them by UUID. Each stage runs inside HandleExceptionAsync
 * with a Warning status and a LoggerScope that records an item count on completion.
 * GetTotalActiveEndpoints reports how many of the two endpoints are enabled.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Utilities.Status;
using System.Collections.Concurrent;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Collectors.VirtualDisks
{
    public class VirtualDisksCollector : CollectorBase<VirtualDisksResponse>
    {
        public VirtualDisksCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory) { }

        public override ResourceType ResourceType => NutanixResourceType.VirtualDisks;

        public override async Task<VirtualDisksResponse> InvokeAsync(ProgressParameters progressParameters,
                                                                        bool collectStats, CancellationToken cancellationToken)
        {
            // Disks are fetched before stats because the stats requests are keyed by the disk
            // UUIDs; a disabled endpoint yields null here.
            List<JObject> virtualDisks = IsEnabled("/virtual_disks") ? await GetVirtualDisksAsync(progressParameters, cancellationToken) : null;

            // Stats need all three conditions: the stats endpoint enabled, a non-null disk list,
            // and the caller's collectStats flag; otherwise Stats stays null.
            List<Stats> stats = IsEnabled("/virtual_disks/{uuid}/stats") && virtualDisks != null && collectStats
                                    ? await GetStatsAsync(virtualDisks.ExtractUuid(), progressParameters, cancellationToken) : null;

            return new VirtualDisksResponse { VirtualDisks = virtualDisks, Stats = stats };
        }

        private async Task<List<JObject>> GetVirtualDisksAsync(ProgressParameters progressParameters,
                                                                    CancellationToken cancellationToken)
        {
            // Starts as an empty list so the method still returns a list if the wrapped work ends
            // before the assignment below runs.
            var virtualDisks = new List<JObject>();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    ReportProgress(progressParameters);

                    // Unlike the stats queries, the disk query adds
                    // Config.PageCountPaginationFilter, which goes with the paginated client call
                    // below.
                    var queryParams = GetQueryParameters("/virtual_disks", Config.PageCountPaginationFilter);

                    virtualDisks = await ClientFactory.CallApiWithPaginationAsync(GetApiUrl("/virtual_disks"), queryParams, cancellationToken, true);

                    Logger.Log(LogLevel.Debug, $"/virtual_disks {string.Join(",", JsonConvert.SerializeObject(virtualDisks))}");

                    loggerScope.Completed(virtualDisks.Count);
                }
            }).ConfigureAwait(false);

            return virtualDisks;
        }

        private async Task<List<Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because many Task.Run workers add to it at the same time, so
            // the order of results is not kept.
            var stats = new ConcurrentBag<InnerStats>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using (var completedScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                {
                    ReportProgress(progressParameters, " (Stats)");

                    // Yields one query-parameter set per metric group, and each set becomes a
                    // separate request for every disk.
                    var queryParams = CreateMetricsDictionaries("/virtual_disks/{uuid}/stats");

                    // Create a list to store task objects.
                    // A task object represents some work that should be done.
                    // The task can be placed on a thread pool and run; or it can be run directly on any thread.
                    // More info: https://docs.microsoft.com/en-us/dotnet/api/system.threading.tasks.task-1.
                    var taskList = new List<Task>();

                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                    {
                        // One task is started per disk and metric set, so 3 UUIDs and 2 metric
                        // sets start 6 concurrent requests, all awaited together below.
                        foreach (var id in ids)
                        {
                            foreach (var metric in queryParams)
                            {
                                taskList.Add(Task.Run(async () =>
                                {
                                    // Each request gets its own handler, separate from the outer
                                    // handler around the whole loop.
                                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                                    {
                                        var stat = await ClientFactory.CallApiAsync(GetApiUrl("/virtual_disks/{uuid}/stats", id),
                                                                                            cancellationToken, metric).To<InnerStats>();
                                        // Tags the result with its disk UUID, because responses
                                        // from different metric sets for the same disk are merged
                                        // by UUID at the end.
                                        stat.OriginUuid = id;

                                        stats.Add(stat);

                                        Logger.Log(LogLevel.Debug, $"/virtual_disks/{{uuid}}/stats {JsonConvert.SerializeObject(stat)}.");
                                    }).ConfigureAwait(false);
                                }, cancellationToken));
                            }
                        }

                        // Loop through the tasks in our taskList and wait for each one to complete.
                        // This way, we can identify when all tasks have completed their work
                        await Task.WhenAll(taskList);
                    }).ConfigureAwait(false);

                    // The count is the total number of individual stat responses across all
                    // results, not the number of disks.
                    completedScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                }
            }).ConfigureAwait(false);

            // Turns the raw InnerStats into Stats and merges entries sharing a UUID, so results
            // from several metric sets combine per disk.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Each enabled endpoint counts as one, so the total is 0, 1 or 2.
            var virtualDisks = IsEnabled("/virtual_disks") ? 1 : 0;
            var stats = IsEnabled("/virtual_disks/{uuid}/stats") ? 1 : 0;

            return virtualDisks + stats;
        }
    }
}
