/*
 * Provides the shared machinery for per-resource collectors. A derived class supplies its
 * ResourceGroup and its typed InvokeAsync. GetItemsAcrossRegionsAsync runs a per-region fetch for
 * every region in Config.RegionsToQuery at the same time, merges the region progress into one
 * collector report, and flattens the results. HandleExceptionAsync wraps region work so that AWS
 * service errors become a logged exception and an Error or Warning status for that region, without
 * failing the run. The GetPerformanceStatsAsync overloads collect CloudWatch statistics per metric
 * through one client per call.
 */
using Amazon;
using Amazon.CloudWatch.Model;
using Amazon.Runtime;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Clients.CloudWatch;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using GartaTro.Cloud.Aws.Collector.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors
{
    public abstract class CollectorBase<TResponse> : ICollector<TResponse>, ICollector, IDisposable
        where TResponse : CollectorResponseBase
    {
        /// <summary>
        /// Used as the key of this collector's progress reports and in the text of its logging
        /// scope.
        /// </summary>
        public abstract ResourceGroup ResourceGroup { get; }


        protected CollectorBase(Config config,
                                ILogger logger,
                                IAwsClientFactory clientFactory)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

            Config = config;
            Logger = logger;
            ClientFactory = clientFactory;
        }

        public abstract Task<TResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress,
                                                    CancellationToken cancellationToken);

        /// <summary>
        /// Non-generic view that AwsCollector uses to hold collectors with different response
        /// types. Reading Result on a faulted or cancelled typed task throws an AggregateException,
        /// so the returned task then faults with that wrapper.
        /// </summary>
        Task<CollectorResponseBase> ICollector.InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken)
        {
            return InvokeAsync(collectorProgress,
                               cancellationToken).ContinueWith(t => (CollectorResponseBase)t.Result, TaskScheduler.Default);
        }

        public Config Config { get; }

        protected ILogger Logger { get; }

        protected IAwsClientFactory ClientFactory { get; }


        /// <summary>
        /// Calls getItemsByRegion once per queried region, all concurrently. Each call gets its
        /// region's StatusState, looked up by system name, plus the shared region progress sink.
        /// The per-region results are passed to itemFlattener in RegionsToQuery order, and it
        /// returns the merged value and an item count.
        /// </summary>
        protected async Task<TFlatItem> GetItemsAcrossRegionsAsync<TItem, TFlatItem>(
                                Func<RegionEndpoint, StatusState, Progress<ProgressAwsRegionState>, CancellationToken, Task<TItem>> getItemsByRegion,
                                Func<TItem[], (TFlatItem, int)> itemFlattener,
                                ResourceGroupStatus status,
                                IProgress<ProgressCollectorState> collectorProgress,
                                CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(getItemsByRegion, nameof(getItemsByRegion));
            Guard.ArgumentIsNotNull(itemFlattener, nameof(itemFlattener));
            Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

            // The using disposes the scope when the method exits, including when a region call
            // throws. Completed is reached only on success.
            using var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceGroup.Description);

            // Keyed by region system name, matching the Region on each report, so the per-region
            // progress sums to a collector total.
            var aggregator = new ProgressAggregator<string, ProgressAwsRegionState>(Config.RegionsToQuery);
            var progressState = new ProgressCollectorState(ResourceGroup, 0);

            // Progress runs each handler on the thread pool, so reports can overlap; the lock keeps
            // an older total from replacing a newer one after the count has passed it.
            var collectorRegionProgress = new Progress<ProgressAwsRegionState>(progress =>
            {
                lock (aggregator)
                {
                    var totalCompleted = aggregator.ReportProgress(progress.Region, progress);
                    collectorProgress.Report(progressState.IncrementCompleted(totalCompleted));
                }
            });

            // Lazy: the region calls start only when Task.WhenAll enumerates this sequence. An
            // empty RegionsToQuery makes no calls, and the flattener receives an empty array.
            var allRegions = Config.RegionsToQuery
                                   .Select(RegionEndpoint.GetBySystemName)
                                   .Select(regionEndpoint => getItemsByRegion(regionEndpoint,
                                                                              status.FindStatusState(regionEndpoint.SystemName),
                                                                              collectorRegionProgress,
                                                                              cancellationToken));

            // If any region's task faults, this await rethrows and nothing is flattened or logged
            // as completed.
            var allItems = await Task.WhenAll(allRegions)
                                     .ConfigureAwait(false);

            // The count is only used for the completion log entry.
            var (flatItems, count) = itemFlattener(allItems);

            loggerScope.Completed(count);

            return flatItems;
        }

        /// <summary>
        /// Overload for fetches that return arrays. It concatenates every region's array in region
        /// order and uses the total length as the count.
        /// </summary>
        protected Task<TItem[]> GetItemsAcrossRegionsAsync<TItem>(
                                Func<RegionEndpoint, StatusState, Progress<ProgressAwsRegionState>, CancellationToken, Task<TItem[]>> getItemsByRegion,
                                ResourceGroupStatus status,
                                IProgress<ProgressCollectorState> collectorProgress,
                                CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(getItemsByRegion, nameof(getItemsByRegion));
            Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

            return GetItemsAcrossRegionsAsync<TItem[], TItem[]>(getItemsByRegion,
                                       items =>
                                       {
                                           // Example: regions returning 2, 0 and 3 items give one
                                           // 5-item array and a count of 5.
                                           var allItems = items.SelectMany(i => i).ToArray();
                                           return (allItems, allItems.Length);
                                       },
                                       status,
                                       collectorProgress,
                                       cancellationToken);
        }

        /// <summary>
        /// Runs action for one region. An AmazonServiceException is wrapped in a CollectorException
        /// tagged with this group and region, passed to customizeException, logged at the level
        /// matching statusOnError, and recorded on statusState, so the caller carries on. A
        /// cancellation is rethrown unless isRequired is false and its inner exception is a
        /// WebException; in that case it is only logged as a warning. Other exception types
        /// propagate unchanged.
        /// </summary>
        protected async Task HandleExceptionAsync(RegionEndpoint region,
                                                  StatusState statusState,
                                                  StatusType statusOnError,
                                                  Func<Task> action,
                                                  Action<CollectorException> customizeException = default,
                                                  bool isRequired = true)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(statusState, nameof(statusState));
            Guard.ArgumentIsNotNull(action, nameof(action));

            // Only these two outcomes can be recorded. Error logs at Error level; Warning logs at
            // Warning level and sets Warning status.
            if (statusOnError != StatusType.Error && statusOnError != StatusType.Warning) throw new ArgumentException("You can only set Error or Warning", nameof(statusOnError));

            try
            {
                await action().ConfigureAwait(false);
            }
            catch (AmazonServiceException ex)
            {
                var collectorException = new CollectorException(null, ex).AddResourceGroup(ResourceGroup)
                                                                         .AddRegion(region.SystemName);

                // Runs after the group and region are attached, so it can add details before the
                // exception is logged.
                customizeException?.Invoke(collectorException);

                Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, collectorException);

                statusState.SetStatus(statusOnError);
            }
            catch (OperationCanceledException opException)
            {
                if (!isRequired && opException.InnerException is WebException)
                {
                    Logger.Log(LogLevel.Warning, $"{region}: A data call that is not required has failed or was cancelled.");
                }
                else throw;
            }
        }

        /// <summary>
        /// Queries the metrics one after another, each with a single name/value dimension, through
        /// the single-metric overload, which opens its own CloudWatch client every time. A metric
        /// that overload skips is stored as null.
        /// </summary>
        protected async Task<Dictionary<string, MetricStats<double?>>> GetPerformanceStatsAsync(RegionEndpoint region,
                                                                     string @namespace,
                                                                     IEnumerable<string> metricNames,
                                                                     string dimensionName,
                                                                     string dimensionValue,
                                                                     bool lookupAdditionalDimensions,
                                                                     CancellationToken cancellationToken)
        {

            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(@namespace, nameof(@namespace));
            Guard.ArgumentIsNotNull(metricNames, nameof(metricNames));
            Guard.ArgumentIsNotNull(dimensionName, nameof(dimensionName));
            Guard.ArgumentIsNotNull(dimensionValue, nameof(dimensionValue));

            var stats = new Dictionary<string, MetricStats<double?>>();

            foreach (var metricName in metricNames)
            {
                var singleMetricStat = await GetPerformanceStatsAsync(region,
                                                  @namespace,
                                                  metricName,
                                                  dimensionName,
                                                  dimensionValue,
                                                  lookupAdditionalDimensions,
                                                  cancellationToken).ConfigureAwait(false);

                // A metric name repeated in metricNames makes Add throw.
                stats.Add(metricName, singleMetricStat);
            }

            return stats;
        }

        /// <summary>
        /// Builds a one-element dimension array and delegates to the dimensions overload for this
        /// metric alone. When lookupAdditionalDimensions is true and ListMetrics finds no match,
        /// that overload skips the metric, so TryGetValue leaves stats null and null is returned.
        /// </summary>
        protected async Task<MetricStats<double?>> GetPerformanceStatsAsync(RegionEndpoint region,
                                                             string @namespace,
                                                             string metricName,
                                                             string dimensionName,
                                                             string dimensionValue,
                                                             bool lookupAdditionalDimensions,
                                                             CancellationToken cancellationToken)
        {
            var dimensions = new[] {
                    new Dimension
                    {
                        Name = dimensionName,
                        Value = dimensionValue
                    }
                };

            var allStats = await GetPerformanceStatsAsync(region,
                @namespace,
                new[] { metricName },
                dimensions,
                lookupAdditionalDimensions,
                cancellationToken).ConfigureAwait(false);

            allStats.TryGetValue(metricName, out var stats);

            return stats;
        }

        /// <summary>
        /// For each metric, in sequence, it builds a GetMetricData request through the
        /// SetTimePastWeek and AddQueriesWithMinAvgMaxStatsAndSingleValue extensions. It can
        /// replace the request's dimensions with those CloudWatch lists, runs the query, and
        /// reduces the response with GetMinAvgMaxStats into one entry keyed by the metric name.
        /// </summary>
        protected async Task<Dictionary<string, MetricStats<double?>>> GetPerformanceStatsAsync(RegionEndpoint region,
                                                                     string @namespace,
                                                                     IEnumerable<string> metricNames,
                                                                     IEnumerable<Dimension> dimensions,
                                                                     bool lookupAdditionalDimensions,
                                                                     CancellationToken cancellationToken)
        {

            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(@namespace, nameof(@namespace));
            Guard.ArgumentIsNotNull(metricNames, nameof(metricNames));
            Guard.ArgumentIsNotNull(dimensions, nameof(dimensions));

            // Each call uses one client and disposes it on exit.
            using (var cloudWatchClient = ClientFactory.CreateCloudWatch(region))
            {
                // Materialized once, so the dimensions sequence is read a single time rather than
                // once per metric.
                var dimensionsArray = dimensions.ToArray();
                var stats = new Dictionary<string, MetricStats<double?>>();

                foreach (var metricName in metricNames)
                {
                    var getMetricDataRequest = new GetMetricDataRequest().SetTimePastWeek();
                    getMetricDataRequest.AddQueriesWithMinAvgMaxStatsAndSingleValue(@namespace,
                                                                                    metricName,
                                                                                    dimensionsArray);

                    // A ListMetrics request derived from the same query shows which metrics exist.
                    // When any are listed, SetDimensions updates the request from that response.
                    if (lookupAdditionalDimensions)
                    {
                        var listMetricsRequest = getMetricDataRequest.ConvertToListMetricsRequest();

                        var listMetricsResponse = await cloudWatchClient.ListMetricsAsync(listMetricsRequest, cancellationToken)
                                                                    .ConfigureAwait(false);
                        Logger.Log(LogLevel.Debug, listMetricsResponse);

                        if (listMetricsResponse.Metrics.Count > 0)
                        {
                            getMetricDataRequest.SetDimensions(listMetricsResponse);
                        }
                        else
                        {
                            // Skips this metric only; metrics later in the list are still
                            // queried.
                            continue;
                        }
                    }

                    var response = await cloudWatchClient.GetMetricsAsync(getMetricDataRequest, cancellationToken)
                                                         .ConfigureAwait(false);
                    Logger.Log(LogLevel.Debug, response);
                    // Keyed by metric name, so a name repeated in metricNames makes Add throw.
                    stats.Add(metricName, response.GetMinAvgMaxStats(metricName));
                }
                return stats;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here. Derived collectors can override it to release what they hold.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
