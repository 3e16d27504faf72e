/*
 * Gathers remote-site data from the v2.0 REST gateway in up to five steps, each gated by its own
 * endpoint key, so any step can be switched off in configuration. InvokeAsync runs the steps one
 * after another. The site list, snapshot, network and pending-replication fetches are independent
 * of each other. The per-site stats step needs the site list from the first step, so it is skipped
 * when that list is absent or stats were not requested. Each fetch runs inside
 * HandleExceptionAsync with a Warning status, so a failed step returns whatever its result
 * variable held before the call and does not stop the others.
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
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.RemoteSites
{
    public class RemoteSitesCollector : CollectorBase<RemoteSitesResponse>
    {
        public RemoteSitesCollector(
            Config config,
            ILogger logger,
            IClientFactory clientFactory
        ) : base(
            config,
            logger,
            clientFactory
        )
        { }

        public override ResourceType ResourceType => NutanixResourceType.RemoteSites;

        /// <summary>
        /// Each await finishes before the next IsEnabled check, so the calls never overlap, and a
        /// disabled endpoint leaves its property null, which keeps "not run" distinct from an empty
        /// list.
        /// </summary>
        public override async Task<RemoteSitesResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var remoteSitesResponse = IsEnabled(
                "/remote_sites")
                    ? await GetRemoteSitesAsync(progressParameters, cancellationToken)
                    : null;

            var drSnapshotsResponse = IsEnabled(
                "/remote_sites/dr_snapshots")
                    ? await GetDrSnapshotsAsync(progressParameters, cancellationToken)
                    : null;

            var networksResponse = IsEnabled(
                "/remote_sites/networks")
                    ? await GetNetworksAsync(progressParameters, cancellationToken)
                    : null;

            var pendingReplicationsResponse = IsEnabled(
                "/remote_sites/pending_replications")
                    ? await GetPendingReplicationsAsync(progressParameters, cancellationToken)
                    : null;

            // Stats need the site names, so this step must stay after the remote-sites call. It
            // runs only when that call was enabled (non-null result) and collectStats is true; for
            // example, with /remote_sites disabled, stats are never fetched even if their own key
            // is enabled.
            var statsResponse = IsEnabled(
                "/remote_sites/{name}/stats") && remoteSitesResponse is not null && collectStats
                    ? await GetStatsAsync(remoteSitesResponse, progressParameters, cancellationToken)
                    : null;

            return new RemoteSitesResponse
            {
                RemoteSites = remoteSitesResponse,
                DrSnapshots = drSnapshotsResponse,
                Networks = networksResponse,
                PendingReplications = pendingReplicationsResponse,
                Stats = statsResponse
            };
        }

        private async Task<List<JObject>> GetRemoteSitesAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Initialised up front so the return statement below has an object to read even if the
            // API call fails inside the handler before assignment.
            CommonPaginationResult jObjectResult = new();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description}.",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                    {
                        ReportProgress(progressParameters, "");

                        // Query parameters are looked up by the same endpoint key used in the
                        // IsEnabled check, with null for extra parameters.
                        var queryParameters = GetQueryParameters("/remote_sites", null);

                        jObjectResult = await ClientFactory
                            .CallApiAsync(
                                "/PrismGateway/services/rest/v2.0/remote_sites",
                                cancellationToken,
                                queryParameters)
                            .To<CommonPaginationResult>();

                        // The single-element array makes string.Join return the text unchanged, so
                        // this logs the full serialized response at Debug level.
                        Logger.Log(LogLevel.Debug, $"/remote_sites {string.Join(",", new[] { JsonConvert.SerializeObject(jObjectResult) })}");

                        // The count comes from Entities, so a response with no entities records
                        // zero.
                        _.Completed(jObjectResult.Entities.Count);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        /// Same flow as GetRemoteSitesAsync, against the dr_snapshots endpoint with its own key,
        /// messages and progress suffix.
        /// </summary>
        private async Task<List<JObject>> GetDrSnapshotsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            CommonPaginationResult jObjectResult = new();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Snapshots).",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Snapshots)."))
                    {
                        ReportProgress(progressParameters, " (Snapshots)");

                        var queryParameters = GetQueryParameters("/remote_sites/dr_snapshots", null);

                        jObjectResult = await ClientFactory
                            .CallApiAsync(
                                "/PrismGateway/services/rest/v2.0/remote_sites/dr_snapshots",
                                cancellationToken,
                                queryParameters)
                            .To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/dr_snapshots {string.Join(",", new[] { JsonConvert.SerializeObject(jObjectResult) })}");

                        _.Completed(jObjectResult.Entities.Count);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        /// Same flow as GetRemoteSitesAsync, against the networks endpoint with its own key,
        /// messages and progress suffix.
        /// </summary>
        private async Task<List<JObject>> GetNetworksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            CommonPaginationResult jObjectResult = new();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Networks).",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Networks)."))
                    {
                        ReportProgress(progressParameters, " (Networks)");

                        var queryParameters = GetQueryParameters("/remote_sites/networks", null);

                        jObjectResult = await ClientFactory
                            .CallApiAsync(
                                "/PrismGateway/services/rest/v2.0/remote_sites/networks",
                                cancellationToken,
                                queryParameters)
                            .To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/networks {string.Join(",", new[] { JsonConvert.SerializeObject(jObjectResult) })}");

                        _.Completed(jObjectResult.Entities.Count);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        /// Unlike the other fetches, this response is read as a plain JObject list rather than a
        /// CommonPaginationResult, so the reported count is the list's own Count.
        /// </summary>
        private async Task<List<JObject>> GetPendingReplicationsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so a failure before assignment returns zero items rather
            // than null.
            List<JObject> jObjectResult = [];

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Pending Replications).",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Pending Replications)."))
                    {
                        ReportProgress(progressParameters, " (Pending Replications)");

                        var queryParameters = GetQueryParameters("/remote_sites/pending_replications", null);

                        jObjectResult = await ClientFactory
                            .CallApiAsync(
                                "/PrismGateway/services/rest/v2.0/remote_sites/pending_replications",
                                cancellationToken,
                                queryParameters)
                            .ToJObjectList();

                        Logger.Log(LogLevel.Debug, $"/remote_sites/pending_replications {string.Join(",", new[] { JsonConvert.SerializeObject(jObjectResult) })}");

                        _.Completed(jObjectResult.Count);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult;
        }

        /// <summary>
        /// Fans out one call per site name and metric dictionary, then flattens and merges the
        /// results. For example, 3 named sites and 2 metric dictionaries give 6 concurrent calls.
        /// </summary>
        private async Task<List<Stats>> GetStatsAsync(List<JObject> remoteSitesResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because the tasks below add results from thread-pool threads
            // at the same time, and List<T> does not support concurrent Add.
            var stats = new ConcurrentBag<InnerStats>();

            var taskList = new List<Task>();

            await HandleExceptionAsync(
                $"Error processing the {ResourceType.Description} (Stats).",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                    {
                        ReportProgress(progressParameters, " (Stats)");

                        // Sites with a missing or empty name are dropped because the name is put
                        // into the request path. Duplicates are kept, so a repeated name is
                        // queried twice.
                        var ids = remoteSitesResponse
                            .Where(d => !string.IsNullOrEmpty(d.Value<string>("name")))
                            .Select(id => id.Value<string>("name"))
                            .ToList();

                        // Each dictionary becomes the query parameters of a separate call for
                        // every site.
                        var queryParams = CreateMetricsDictionaries("/remote_sites/{name}/stats");

                        // Wrapping the fan-out and WhenAll in their own handler means the
                        // Completed call below is still reached with whatever results arrived if
                        // the wait itself fails.
                        await HandleExceptionAsync(
                            $"Error processing the {ResourceType.Description} (Stats).",
                            StatusType.Warning,
                            async () =>
                            {
                                foreach (var id in ids)
                                {
                                    foreach (var metric in queryParams)
                                    {
                                        // Task.Run receives the token, so a cancellation requested
                                        // before a task starts keeps that task from running at
                                        // all.
                                        taskList.Add(Task.Run(async () =>
                                        {
                                            // Each call has its own handler, so one failed site or
                                            // metric loses only that result, and the others still
                                            // land in the bag.
                                            await HandleExceptionAsync(
                                                $"Error processing the {ResourceType.Description} (Stats).",
                                                StatusType.Warning,
                                                async () =>
                                                {
                                                    var statsResponse = await ClientFactory
                                                        .CallApiAsync(
                                                            "/PrismGateway/services/rest/v2.0" + "/remote_sites/{name}/stats".Replace("{name}", id),
                                                            cancellationToken,
                                                            metric)
                                                        .To<InnerStats>();

                                                    // OriginName records which site this response came
                                                    // from, so results stay tied to their site after
                                                    // they are mixed together in the bag.
                                                    statsResponse.OriginName = id;

                                                    stats.Add(statsResponse);

                                                    Logger.Log(LogLevel.Debug, $"/remote_sites/{{name}}/stats {JsonConvert.SerializeObject(statsResponse)}.");
                                                })
                                                .ConfigureAwait(false);
                                        }, cancellationToken));
                                    }
                                }

                                // Waits for every task. Because each task runs inside its own
                                // handler, this returns once all calls have finished or failed.
                                await Task.WhenAll(taskList);
                            })
                            .ConfigureAwait(false);

                        // Counts individual stat responses rather than sites. For example, two
                        // sites each returning 3 entries record 6.
                        _.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
                    }
                })
                .ConfigureAwait(false);

            // The bag is unordered, so results arrive in completion order. ConvertStats turns the
            // InnerStats into Stats, and MergeStatsByName then combines entries that share a name.
            return stats.ToList().ConvertStats().MergeStatsByName();
        }

        /// <summary>
        /// Counts one per enabled key, using the same keys as InvokeAsync. The stats key counts
        /// whenever it is enabled, whatever collectStats is and whether site data exists.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() =>
            0
            + (IsEnabled("/remote_sites") ? 1 : 0)
            + (IsEnabled("/remote_sites/dr_snapshots") ? 1 : 0)
            + (IsEnabled("/remote_sites/networks") ? 1 : 0)
            + (IsEnabled("/remote_sites/pending_replications") ? 1 : 0)
            + (IsEnabled("/remote_sites/{name}/stats") ? 1 : 0);
    }
}
