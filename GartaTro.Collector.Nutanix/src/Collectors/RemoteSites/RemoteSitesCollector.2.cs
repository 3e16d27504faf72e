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
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.RemoteSites
{
    /// <summary>
    /// Collects the remote sites namespace: sites, DR snapshots, networks and pending replications.
    /// When stats are requested, it also fetches per-site statistics in parallel.
    /// </summary>
    public class RemoteSitesCollector : CollectorBase<RemoteSitesResponse>
    {
        /// <summary>
        ///     Constructs a new RemoteSitesCollector object.
        /// </summary>
        /// <param name="config">The Nutanix configuration for this collector.</param>
        /// <param name="logger">The logger object used for this collector.</param>
        /// <param name="clientFactory">The factory used to generate http clients.</param>
        public RemoteSitesCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        /// <summary>
        ///     Gets the resource type handled by this collector.
        /// </summary>
        public override ResourceType ResourceType => NutanixResourceType.RemoteSites;

        /// <summary>
        ///     Performs the defined collector logic.
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="collectStats">Indicates whether statistics should be collected.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The response from the collector.</returns>
        public override async Task<RemoteSitesResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // Each enabled section is fetched in turn. A disabled section is returned as null.
            List<JObject> remoteSitesInformation = IsEnabled("/remote_sites") ? await GetRemoteSitesAsync(progressParameters, cancellationToken) : null;
            List<JObject> remoteSitesDrSnapshots = IsEnabled("/remote_sites/dr_snapshots") ? await GetDrSnapshotsAsync(progressParameters, cancellationToken) : null;
            List<JObject> remoteSitesNetworks = IsEnabled("/remote_sites/networks") ? await GetNetworksAsync(progressParameters, cancellationToken) : null;
            List<JObject> remoteSitesPendingReplications = IsEnabled("/remote_sites/pending_replications") ? await GetPendingReplicationsAsync(progressParameters, cancellationToken) : null;
            // Stats need the site names gathered above, so this step must stay after
            // GetRemoteSitesAsync. It is skipped (null) when "/remote_sites" is disabled or
            // collectStats is false, even if the stats path itself is enabled.
            List<Stats> stats = IsEnabled("/remote_sites/{name}/stats") && remoteSitesInformation != null && collectStats ? await GetStatsAsync(remoteSitesInformation, progressParameters, cancellationToken) : null;
            return new RemoteSitesResponse
            {
                RemoteSites = remoteSitesInformation,
                DrSnapshots = remoteSitesDrSnapshots,
                Networks = remoteSitesNetworks,
                PendingReplications = remoteSitesPendingReplications,
                Stats = stats,
            };
        }

        /// <summary>
        ///     Retrieves the remote sites information (remote sites namespace).
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The remote sites namespace (remote sites).</returns>
        private async Task<List<JObject>> GetRemoteSitesAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A default result is created up front so the return still has an object to read if
            // the call fails and only a warning is recorded.
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description}.",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                    {
                        ReportProgress(progressParameters);

                        var queryParameters = GetQueryParameters("/remote_sites");

                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/remote_sites", cancellationToken, queryParameters).To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/remote_sites {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggerScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        ///     Retrieves the remote sites dr snapshots information (remote sites namespace).
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The remote sites dr snapshots namespace (remote sites).</returns>
        private async Task<List<JObject>> GetDrSnapshotsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Snapshots).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Snapshots)."))
                    {
                        ReportProgress(progressParameters, " (Snapshots)");

                        var queryParameters = GetQueryParameters("/remote_sites/dr_snapshots");

                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/remote_sites/dr_snapshots", cancellationToken, queryParameters).To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/dr_snapshots {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggerScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        ///     Retrieves the remote sites networks information (remote sites namespace).
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The remote sites networks namespace (remote sites).</returns>
        private async Task<List<JObject>> GetNetworksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Networks).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Networks)."))
                    {
                        ReportProgress(progressParameters, " (Networks)");

                        var queryParameters = GetQueryParameters("/remote_sites/networks");

                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/remote_sites/networks", cancellationToken, queryParameters).To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/networks {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggerScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        ///     Retrieves the remote sites pending replications information (remote sites namespace).
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The remote sites pending replications namespace (remote sites).</returns>
        private async Task<List<JObject>> GetPendingReplicationsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // This starts as an empty list, so a failed call yields an empty list rather than
            // null.
            var jObjectResult = new List<JObject>();
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Pending Replications).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Pending Replications)."))
                    {
                        ReportProgress(progressParameters, " (Pending Replications)");

                        var queryParameters = GetQueryParameters("/remote_sites/pending_replications");

                        // This endpoint is read as a plain list with ToJObjectList rather than a
                        // CommonPaginationResult, so entries are not taken from an Entities
                        // property.
                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/remote_sites/pending_replications", cancellationToken, queryParameters).ToJObjectList();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/pending_replications {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggerScope.Completed(jObjectResult.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult;
        }

        /// <summary>
        ///     Retrieves the remote sites statistics (remote sites namespace).
        /// </summary>
        /// <param name="remoteSitesResponse">The remote sites response.</param>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The remote sites statistics, merged by name.</returns>
        private async Task<List<Models.Stats>> GetStatsAsync(List<JObject> remoteSitesResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because the Task.Run bodies below add to it from several
            // threads at once.
            var stats = new ConcurrentBag<InnerStats>();
            var taskList = new List<Task>();

            await HandleExceptionAsync(
                $"Error processing the {ResourceType.Description} (Stats).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                    {
                        ReportProgress(progressParameters, " (Stats)");

                        // Sites with a missing or empty "name" are skipped. Duplicate names are
                        // kept, so they produce duplicate requests that are later combined by
                        // MergeStatsByName.
                        var names = remoteSitesResponse
                                    .Where(d => !string.IsNullOrEmpty(d.Value<string>("name")))
                                    .Select(id => id.Value<string>("name"))
                                    .ToList();

                        // Each entry becomes the query parameters of one request per site. For
                        // example, 3 named sites and 2 entries start 6 tasks.
                        var queryParams = CreateMetricsDictionaries("/remote_sites/{name}/stats");

                        await HandleExceptionAsync(
                            $"Error processing the {ResourceType.Description} (Stats).",
                            StatusType.Warning,
                            async () =>
                            {
                                foreach (var id in names)
                                {
                                    foreach (var metric in queryParams)
                                    {
                                        // Every request has its own HandleExceptionAsync, so one
                                        // failing site or metric does not drop the others. If the
                                        // token is already cancelled, Task.Run does not start the
                                        // task, and WhenAll then faults into the enclosing
                                        // handler.
                                        taskList.Add(Task.Run(async () =>
                                        {
                                            await HandleExceptionAsync(
                                                $"Error processing the {ResourceType.Description} (Stats).",
                                                StatusType.Warning,
                                                async () =>
                                                {
                                                    // The site name is substituted into the path, so
                                                    // each site gets its own stats URL.
                                                    var innerStats = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0" + "/remote_sites/{name}/stats".Replace("{name}", id), cancellationToken, metric).To<InnerStats>();
                                                    // OriginName records which site this response came
                                                    // from. MergeStatsByName later groups the results by
                                                    // this name.
                                                    innerStats.OriginName = id;
                                                    stats.Add(innerStats);

                                                    Logger.Log(LogLevel.Debug, $"/remote_sites/{{name}}/stats {JsonConvert.SerializeObject(innerStats)}.");
                                                }).ConfigureAwait(false);
                                        }, cancellationToken));
                                    }
                                }
                                // All requests must finish before the count below and the
                                // conversion after it read the bag.
                                await Task.WhenAll(taskList);
                            }).ConfigureAwait(false);
                        // This counts the individual stat responses returned, not the number of
                        // requests made.
                        loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                    }
                }).ConfigureAwait(false);

            // This runs outside the handlers, so whatever results reached the bag are converted
            // and merged even if some requests failed.
            var result = stats.ToList().ConvertStats().MergeStatsByName();

            return result;
        }

        /// <summary>
        ///     Gets the total number of calls (endpoints) made when invoking this collector.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Each enabled path adds one endpoint. Stats count as one endpoint however many sites
            // or metrics are requested, matching their single ReportProgress call.
            int totalEndpoints = 0;
            totalEndpoints += IsEnabled("/remote_sites") ? 1 : 0;
            totalEndpoints += IsEnabled("/remote_sites/dr_snapshots") ? 1 : 0;
            totalEndpoints += IsEnabled("/remote_sites/networks") ? 1 : 0;
            totalEndpoints += IsEnabled("/remote_sites/pending_replications") ? 1 : 0;
            totalEndpoints += IsEnabled("/remote_sites/{name}/stats") ? 1 : 0;
            return totalEndpoints;
        }
    }
}
