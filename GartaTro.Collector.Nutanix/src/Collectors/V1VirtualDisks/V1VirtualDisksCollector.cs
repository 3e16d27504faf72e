/*
 * Collects virtual disk records from the Prism v1 REST API and, optionally, per-disk statistics.
 * InvokeAsync fetches the paged disk list first. Only when the stats endpoint is enabled, the list
 * is not null and collectStats is true does it pass the disk UUIDs to GetStatsAsync. That method
 * sends one request per disk and metric set. Each stage runs inside HandleExceptionAsync with
 * Warning status. Stats results are gathered in a concurrent bag, then converted and merged by
 * UUID.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.V1VirtualDisks
{
    public class V1VirtualDisksCollector : CollectorBase<V1VirtualDisksResponse>
    {
        public V1VirtualDisksCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.HypervDisks;
        public override async Task<V1VirtualDisksResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // Stays null when the list endpoint is disabled, and that null also skips the stats
            // step on the next line.
            var v1VirtualDisks = IsEnabled("/virtual_disks") ? await GetV1VirtualDisksAsync(progressParameters, cancellationToken) : null;
            // Stats depend on the disk list for their UUIDs, so this must run after the list call
            // completes.
            var stats = (IsEnabled("/virtual_disks/{uuid}/stats") && v1VirtualDisks is not null) && collectStats ? await GetStatsAsync(v1VirtualDisks.ExtractUuid(), progressParameters, cancellationToken) : null;

            return new V1VirtualDisksResponse
            {
                VirtualDisks = v1VirtualDisks,
                Stats = stats
            };
        }
        private async Task<List<JObject>> GetV1VirtualDisksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so the method returns empty rather than null if the handler
            // body never reaches the assignment.
            List<JObject> V1VirtualDisks = new();
            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    ReportProgress(progressParameters, "");

                    var queryParams = GetQueryParameters("/virtual_disks", Config.PageCountPaginationFilter);
                    V1VirtualDisks = await ClientFactory.CallApiWithPaginationAsync("/PrismGateway/services/rest/v1/virtual_disks", queryParams, cancellationToken);

                    Logger.Log(LogLevel.Debug, $"/virtual_disks {string.Join(",", JsonConvert.SerializeObject(V1VirtualDisks))}");

                    loggerScope.Completed(V1VirtualDisks.Count);
                }
            }).ConfigureAwait(false);

            return V1VirtualDisks;
        }
        private async Task<List<Models.Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A thread-safe bag is needed because the requests below run concurrently through
            // Task.Run and each adds its result independently.
            var stats = new ConcurrentBag<InnerStats>();
            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                {
                    ReportProgress(progressParameters, " (Stats)");

                    var queryParams = CreateMetricsDictionaries("/virtual_disks/{uuid}/stats");

                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                    {
                        foreach (var id in ids)
                        {
                            foreach (var metric in queryParams)
                            {
                                // Each disk and metric-set pair becomes its own task; for example,
                                // 3 disks and 2 metric dictionaries produce 6 parallel requests.
                                taskList.Add(Task.Run(async () =>
                                {
                                    // Each request has its own handler, so its error is reported
                                    // within that task.
                                    await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                                    {
                                        // The UUID is substituted into the template, so disk "abc"
                                        // calls
                                        // /PrismGateway/services/rest/v1/virtual_disks/abc/stats
                                        // with this task's metric parameters.
                                        var stat = await ClientFactory.CallApiAsync($"/PrismGateway/services/rest/v1{"/virtual_disks/{uuid}/stats".Replace("{uuid}", id)}", cancellationToken, metric).To<InnerStats>();
                                        // Tags the result with its disk so MergeStatsByUUid can
                                        // group the results from the separate metric requests for
                                        // that disk.
                                        stat.OriginUuid = id;

                                        stats.Add(stat);

                                        Logger.Log(LogLevel.Debug, $"/virtual_disks/{{uuid}}/stats {JsonConvert.SerializeObject(stat)}.");
                                    }).ConfigureAwait(false);
                                }, cancellationToken));
                            }
                        }

                        // All tasks must finish before the count below, otherwise the bag would
                        // still be filling.
                        await Task.WhenAll(taskList);
                    }).ConfigureAwait(false);

                    // Counts the individual stat responses rather than the requests, so one
                    // request can contribute several.
                    loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                }
            }).ConfigureAwait(false);

            // Flattens the bag into a list, converts to the output model, then combines entries
            // that share a disk UUID.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() => (IsEnabled("/virtual_disks") ? 1 : 0) + (IsEnabled("/virtual_disks/{uuid}/stats") ? 1 : 0);
    }
}
