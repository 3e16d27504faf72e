/*
 * Collects cluster data from the Nutanix v2.0 REST API: the cluster record, its rackable units
 * and, optionally, its stats. InvokeAsync awaits the three fetches one after another, each only
 * when its endpoint path is enabled, and packs the results into a ClusterResponse. Each fetch runs
 * inside HandleExceptionAsync with a warning status and inside a LoggerScope that records how many
 * items came back. Stats are requested concurrently, one request per metrics dictionary, then
 * converted and merged. GetTotalActiveEndpoints checks the same three paths that InvokeAsync
 * checks.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.Clusters
{
    /// <summary>
    /// Implements the cluster resource type collection functionality.
    /// </summary>
    /// <seealso cref="GartaTro.Collector.Nutanix.Collectors.CollectorBase{ClusterResponse}"/>
    public class ClusterCollector : CollectorBase<ClusterResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterCollector"/> class.
        /// </summary>
        /// <param name="config">The configuration parameters.</param>
        /// <param name="logger">The information logger.</param>
        /// <param name="clientFactory">The REST API client factory.</param>
        public ClusterCollector(Config config, ILogger logger, IClientFactory clientFactory)
            : base(config, logger, clientFactory)
        { }

        /// <summary>
        /// Gets the resource type.
        /// </summary>
        /// <value>
        /// The resource type.
        /// </value>
        public override ResourceType ResourceType => NutanixResourceType.Cluster;

        /// <summary>
        /// Processes the collection.
        /// </summary>
        /// <param name="progressParameters">The progress parameters.</param>
        /// <param name="collectStats">If is to invoke stats endpoints</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public override async Task<ClusterResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // A disabled endpoint leaves its property null, which differs from the empty default
            // that a fetch method returns.
            var clusterInformation = IsEnabled("/cluster") ? await GetClusterAsync(progressParameters, cancellationToken) : null;
            var rackableUnits = IsEnabled("/cluster/rackable_units") ? await GetRackableUnitsAsync(progressParameters, cancellationToken) : null;
            // Stats are fetched only when the endpoint is enabled and the caller also passes
            // collectStats as true.
            var stats = IsEnabled("/cluster/stats") & collectStats ? await GetStatsAsync(progressParameters, cancellationToken) : null;

            return new ClusterResponse()
            {
                Information = clusterInformation,
                RackableUnits = rackableUnits,
                Stats = stats
            };
        }

        private async Task<JObject> GetClusterAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty object, so this is what is returned whenever the lambda exits
            // before the assignment below and HandleExceptionAsync returns normally.
            var jObjectResult = new JObject();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description}.",
                StatusType.Warning,
                async () =>
                {
                    using (var scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                    {
                        // The main cluster call passes an empty suffix, while the other two
                        // fetches pass " (Rackable Units)" and " (Stats)".
                        ReportProgress(progressParameters, string.Empty);

                        var parameters = GetQueryParameters("/cluster");
                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/cluster", cancellationToken, parameters).To<JObject>();

                        Logger.Log(LogLevel.Debug, $"/cluster {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        // A null conversion result counts as zero items and any object counts as
                        // one.
                        scope.Completed(jObjectResult == null ? 0 : 1);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult;
        }

        private async Task<List<JObject>> GetRackableUnitsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty list, so the caller receives an empty list rather than null when
            // the call does not complete.
            var jObjectResult = new List<JObject>();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (Rackable Units).",
                StatusType.Warning,
                async () =>
                {
                    using (var scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Rackable Units)."))
                    {
                        ReportProgress(progressParameters, " (Rackable Units)");

                        var parameters = GetQueryParameters("/cluster/rackable_units");
                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/cluster/rackable_units", cancellationToken, parameters).ToJObjectList();

                        Logger.Log(LogLevel.Debug, $"/cluster/rackable_units {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        // Reports the number of rackable units returned, for example 4 when the
                        // list holds four objects.
                        scope.Completed(jObjectResult.Count);
                    }
                })
                .ConfigureAwait(false);

            return jObjectResult;
        }

        private async Task<List<Stats>> GetStatsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because the tasks below add results from thread pool threads
            // at the same time, and the order of the results is not kept.
            var clusterStats = new ConcurrentBag<InnerStats>();
            var taskList = new List<Task>();

            await HandleExceptionAsync(
                $"Error processing the {ResourceType.Description} (Stats).",
                StatusType.Warning,
                async () =>
                {
                    using (var scope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats)."))
                    {
                        ReportProgress(progressParameters, " (Stats)");

                        // Each metrics dictionary becomes one request, so three dictionaries start
                        // three calls that run concurrently.
                        foreach (var parameters in CreateMetricsDictionaries("/cluster/stats"))
                        {
                            taskList.Add(
                                Task.Run(async () =>
                                {
                                    // Each request has its own handler, so a failing request is
                                    // handled inside its own task.
                                    await HandleExceptionAsync(
                                    $"Error processing the {ResourceType.Description} (Stats).",
                                    StatusType.Warning,
                                    async () =>
                                    {
                                        // The token is also given to Task.Run, so a task that has
                                        // not started when cancellation is requested is cancelled,
                                        // and Task.WhenAll then throws into the outer handler.
                                        var clusterResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/cluster/stats", cancellationToken, parameters).To<InnerStats>();
                                        clusterStats.Add(clusterResult);
                                        Logger.Log(LogLevel.Debug, $"/cluster/stats {JsonConvert.SerializeObject(clusterResult)}.");
                                    })
                                    .ConfigureAwait(false);
                                }, cancellationToken));
                        }

                        // All requests must finish before the count is taken, because the bag is
                        // only complete once every task has ended.
                        await Task.WhenAll(taskList);
                        // The item count is the total of Stats_Specific_Responses across all
                        // results, for example 2 + 3 = 5 for two responses.
                        scope.Completed(clusterStats.Sum(s => s.Stats_Specific_Responses.Count));
                    }
                })
                .ConfigureAwait(false);

            // Whatever reached the bag is returned, even if the outer handler caught an error. The
            // results are converted to Stats and then merged.
            return clusterStats.ToList().ConvertStats().MergeStats();
        }

        /// <summary>
        /// Gets the total number of active endpoints.
        /// </summary>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Counts every enabled cluster path, so the result is 3 when all three are enabled.
            // The stats path is counted regardless of collectStats.
            var endpointCount = 0;

            endpointCount += IsEnabled("/cluster") ? 1 : 0;
            endpointCount += IsEnabled("/cluster/rackable_units") ? 1 : 0;
            endpointCount += IsEnabled("/cluster/stats") ? 1 : 0;

            return endpointCount;
        }
    }
}
