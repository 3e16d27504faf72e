/*
 * Gathers storage container data from the Prism REST gateway at v2.0 and packs it into one
 * StorageContainersResponse. InvokeAsync runs four steps one after another, and each step runs
 * only if its endpoint path is enabled. The container list must come first, because the stats step
 * and the vDisk step take container UUIDs from it and send one request per container on parallel
 * tasks that write into concurrent bags. Each step runs inside HandleExceptionAsync with a warning
 * status, and each step logs a count and the full payload.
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
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.StorageContainers
{
    public class StorageContainersCollector : CollectorBase<StorageContainersResponse>
    {
        public StorageContainersCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.StorageContainers;

        public override async Task<StorageContainersResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // A null list here, from a disabled endpoint, turns off both the stats step and the
            // vDisk step.
            var storageContainers = IsEnabled("/storage_containers") ? await GetStorageContainersAsync(progressParameters, cancellationToken) : null;
            // The non-short-circuit & gives the same result here as &&, because every operand is a
            // plain boolean. Stats are fetched only when the endpoint is enabled, the container
            // list exists and collectStats is true, so collectStats=false leaves Stats null.
            var storageContainersStats = (IsEnabled("/storage_containers/{uuid}/stats") && storageContainers is not null) & collectStats ? await GetStatsAsync(storageContainers, progressParameters, cancellationToken) : null;
            // Datastores do not depend on the container list, so they are fetched even when that
            // list is disabled.
            var storageContainersDatastores = IsEnabled("/storage_containers/datastores") ? await GetStorageContainersDatastoresAsync(progressParameters, cancellationToken) : null;
            var vDisks = IsEnabled("/storage_containers/{uuid}/vdisks") && storageContainers is not null ? await GetStorageContainersVDisksAsync(storageContainers, progressParameters, cancellationToken) : null;

            return new StorageContainersResponse
            {
                StorageContainers = storageContainers,
                Stats = storageContainersStats,
                Datastores = storageContainersDatastores,
                VDisks = vDisks
            };
        }

        private async Task<List<JObject>> GetStorageContainersAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so the method returns an empty list rather than null if the
            // wrapped body ends before it assigns.
            List<JObject> jObjectResult = new();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using LoggerScope loggerScope = new(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

                ReportProgress(progressParameters, "");

                // Pagination follows Config.PageCountPaginationFilter, and
                // CallApiWithPaginationAsync merges the pages into one list.
                var queryParams = GetQueryParameters("/storage_containers", Config.PageCountPaginationFilter);

                jObjectResult = await ClientFactory.CallApiWithPaginationAsync("/PrismGateway/services/rest/v2.0/storage_containers", queryParams, cancellationToken, true);

                Logger.Log(LogLevel.Debug, $"/storage_containers {JsonConvert.SerializeObject(jObjectResult)}");

                loggerScope.Completed(jObjectResult.Count);
            }).ConfigureAwait(false);

            return jObjectResult;
        }

        private async Task<List<Stats>> GetStatsAsync(List<JObject> storageContainersResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is needed because many Task.Run bodies add to it at the same time.
            ConcurrentBag<InnerStats> stats = new();
            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using LoggerScope loggerScope = new(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats).");

                ReportProgress(progressParameters, " (Stats)");
                
                // Only containers with a non-empty storage_container_uuid are queried, and entries
                // without one are skipped without a trace.
                var ids = storageContainersResponse.Where(d => !string.IsNullOrEmpty(d.Value<string>("storage_container_uuid"))).Select(id => id.Value<string>("storage_container_uuid")).ToList();
                // One request is issued for every pair of container and metric dictionary, so 3
                // containers and 2 dictionaries give 6 tasks.
                var queryParams = CreateMetricsDictionaries("/storage_containers/{uuid}/stats");


                await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                {
                    foreach (var id in ids)
                    {
                        foreach (var metric in queryParams)
                        {
                            taskList.Add(Task.Run(async () =>
                            {
                                // Each request has its own exception wrapper, so an error is
                                // handled per request, and results from the other tasks still
                                // reach the bag.
                                await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                                {
                                    var result = await ClientFactory.CallApiAsync($"/PrismGateway/services/rest/v2.0{"/storage_containers/{uuid}/stats".Replace("{uuid}", id)}", cancellationToken, metric).To<InnerStats>();
                                    // The container UUID is tagged on the result because the stats
                                    // response is keyed only by the request path, and
                                    // MergeStatsByUUid groups on this field later.
                                    result.OriginUuid = id;
                                    stats.Add(result);

                                    Logger.Log(LogLevel.Debug, $"/storage_containers/{{uuid}}/stats {JsonConvert.SerializeObject(result)}.");
                                }).ConfigureAwait(false);
                            }, cancellationToken));
                        }
                    }
                    // All tasks must finish before the bag is counted and converted, or the
                    // results would be partial.
                    await Task.WhenAll(taskList);
                }).ConfigureAwait(false);
                // Counts individual metric responses, not containers, so 6 results with 2 specific
                // responses each log 12.
                loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
            }).ConfigureAwait(false);
            // Runs outside the wrappers, so it converts and merges whatever the bag holds, which
            // can be a partial set if some requests failed.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }

        private async Task<List<JObject>> GetStorageContainersDatastoresAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> jObjectResult = new();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (Datastores).", StatusType.Warning, async () =>
            {
                using LoggerScope loggerScope = new(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Datastores).");

                ReportProgress(progressParameters, " (Datastores)");

                // Passes no pagination filter: the datastores call is a single request.
                var queryParams = GetQueryParameters("/storage_containers/datastores", null);

                // The single response is turned into a list of JObjects, with no paging loop.
                jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/storage_containers/datastores", cancellationToken, queryParams).ToJObjectList();

                Logger.Log(LogLevel.Debug, $"/storage_containers/datastores {JsonConvert.SerializeObject(jObjectResult)}");

                loggerScope.Completed(jObjectResult.Count);
            }).ConfigureAwait(false);

            return jObjectResult;
        }

        private async Task<List<JObject>> GetStorageContainersVDisksAsync(List<JObject> storageContainersResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Holds one pagination result per container, and the tasks fill it at the same time.
            ConcurrentBag<CommonPaginationResult> storageContainersVDisks = new();
            var result = new List<JObject>();
            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (vDisks).", StatusType.Warning, async () =>
            {
                using LoggerScope loggerScope = new(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (vDisks).");

                ReportProgress(progressParameters, " (vDisks)");

                var ids = storageContainersResponse.Where(d => !string.IsNullOrEmpty(d.Value<string>("storage_container_uuid"))).Select(id => id.Value<string>("storage_container_uuid")).ToList();
                // These query parameters are built once and shared by every per-container request.
                var queryParams = GetQueryParameters("/storage_containers/{uuid}/vdisks", null);
                
                foreach (var id in ids)
                {
                    taskList.Add(Task.Run(async () =>
                    {
                        await HandleExceptionAsync($"Error processing the {ResourceType.Description} (vDisks).", StatusType.Warning, async () =>
                        {
                            // One request per container, with its UUID substituted into the path;
                            // only the page that this one call returns is read.
                            var paginationResult = await ClientFactory.CallApiAsync($"/PrismGateway/services/rest/v2.0{"/storage_containers/{uuid}/vdisks".Replace("{uuid}", id)}", cancellationToken, queryParams).To<CommonPaginationResult>();

                            Logger.Log(LogLevel.Debug, $"/storage_containers/{{uuid}}/vdisks {JsonConvert.SerializeObject(paginationResult)}.");

                            storageContainersVDisks.Add(paginationResult);
                        }).ConfigureAwait(false);
                    }, cancellationToken));
                }
                await Task.WhenAll(taskList);

                // Flattens the Entities of every container into one list; ConcurrentBag does not
                // guarantee enumeration order, so containers may not appear in the order of the
                // input list.
                result = storageContainersVDisks.SelectMany(x => x.Entities).ToList();

                loggerScope.Completed(result.Count);
            }).ConfigureAwait(false);

            return result;
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Gives a value from 0 to 4 with one point for each enabled endpoint path. It does not
            // look at collectStats or at the container list, so it can count the stats and vDisk
            // endpoints even when InvokeAsync would skip them.
            return 0
                + (IsEnabled("/storage_containers") ? 1 : 0)
                + (IsEnabled("/storage_containers/{uuid}/stats") ? 1 : 0)
                + (IsEnabled("/storage_containers/datastores") ? 1 : 0)
                + (IsEnabled("/storage_containers/{uuid}/vdisks") ? 1 : 0);
        }
    }
}
