/*
 * Base class for collectors that fetch JSON resources through the connector. Each fetch helper
 * wraps its calls in HandleExceptionAsync, so a failed request is logged as a warning and the
 * method returns whatever it had collected instead of throwing. Only cancellation escapes. The
 * per-id helpers send one request per id concurrently and gather the results in concurrent bags.
 * Every helper reports progress once through the shared ProgressParameters, under a lock. Query
 * parameters come from GetPaginationFilterForEndpoint, which overlays per-endpoint filters for
 * this ResourceType on the global pagination filter.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Exceptions;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Status;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors
{
    /// <summary>
    /// Represents the Collector base class.
    /// </summary>
    public abstract class CollectorBase<TResponse> : ICollector<TResponse>
        where TResponse : CollectorResponseBase
    {
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public IConfig Config { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        protected ILogger Logger { get; }
        /// <summary>
        /// Connector that every fetch helper in this class uses to issue its HTTP GET requests.
        /// </summary>
        protected IRubrikConnector RubrikConnector { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectorBase{TResponse}"/> class.
        /// </summary>
        /// <param name="config">The app configuration.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector"> The RubrikConnector</param>
        protected CollectorBase(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
        {
            // All three dependencies are required, because the helpers use Config, Logger and
            // RubrikConnector without null checks.
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(rubrikConnector, nameof(rubrikConnector));

            Config = config;
            Logger = logger;
            RubrikConnector = rubrikConnector;
        }

        /// <summary>
        /// Gets the type of the resource.
        /// </summary>
        /// <value>
        /// The type of the resource.
        /// </value>
        public abstract ResourceType ResourceType { get; }

        /// <summary>
        /// Invokes the collector.
        /// </summary>
        /// <returns>
        /// An awaitable task.
        /// </returns>
        /// <param name="progressParameters">The progress Parameters.</param>
        /// <param name="cancellationToken">The cancellation token.</param>

        public abstract Task<TResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken);

        /// <summary>
        /// This is our implementation of ICollector InvokeAsync().  The one that returns a CollectorResponseBase.
        /// </summary>
        /// <param name="progressParameters"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CollectorResponseBase> ICollector.InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Adapts the typed result to the non-generic interface. If the typed task faults,
            // t.Result rethrows its exception wrapped in an AggregateException. The token is
            // passed to ContinueWith, so the returned task is canceled if that token is canceled
            // before the continuation runs.
            return this.InvokeAsync(progressParameters, cancellationToken).ContinueWith(t => (CollectorResponseBase)t.Result, cancellationToken);
        }

        /// <summary>
        /// Runs action and turns any failure into a log entry at the level chosen by statusOnError.
        /// Only OperationCanceledException is rethrown, so callers stop when cancelled but carry on
        /// after any other error. customizeException can add detail to the CollectorException
        /// before it is logged.
        /// </summary>
        protected async Task HandleExceptionAsync(string message, StatusType statusOnError, Func<Task> action, Action<CollectorException> customizeException = null)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // The status is checked before the action runs, so a bad value throws
            // ArgumentException and the action never starts.
            if (statusOnError != StatusType.Error && statusOnError != StatusType.Warning)
            {
                throw new ArgumentException("You can only set Error or Warning", nameof(statusOnError));
            }

            try
            {
                await action().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                HandleException(message, statusOnError, customizeException, ex);
                // The cancellation is logged first and then rethrown, so callers further up see
                // it. The nested per-id calls rely on this to abort the whole batch.
                throw;
            }
            catch (AggregateException ex)
            {
                // An AggregateException is logged and swallowed like any other exception. It is
                // not unwrapped.
                HandleException(message, statusOnError, customizeException, ex);
            }
            catch (Exception ex)
            {
                HandleException(message, statusOnError, customizeException, ex);
            }
        }

        private void HandleException<T>(string message, StatusType statusOnError, Action<CollectorException> customizeException, T exception) where T : Exception
        {
            // The logged message is the caller's context followed by the original exception
            // message. For example, "Error gathering the X - /vm." becomes "Error gathering the X
            // - /vm. Not Found".
            var collectorEx = new CollectorException(string.Concat(message, " ", exception.Message), exception)
                .AddResourceType(ResourceType);
            
            customizeException?.Invoke(collectorEx);

            // With stack traces enabled the whole CollectorException is logged. Otherwise only the
            // original exception's message is logged, without the context prefix.
            if (Config.IsStackTraceEnabled)
            {
                Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, collectorEx);
            }
            else
            {
                Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, collectorEx.InnerException?.Message);
            }
        }


        /// <summary>
        /// Sets Completed to the current Count, reports it, and then increments Count. For example,
        /// Count 3 reports Completed = 3 and leaves Count at 4. Callers report once per helper
        /// call, not once per item.
        /// </summary>
        protected void UpdateProgressParams(ProgressParameters progressParameters)
        {
            // Concurrent helper calls share the same ProgressParameters, so the lock keeps each
            // read, report and increment together as one step.
            lock (progressParameters)
            {
                // Without a provider nothing is reported and Count is left unchanged.
                if (progressParameters.ProgressProvider != null)
                {

                    progressParameters.ProgressState.Message = $"Gathering {ResourceType.Description}.";
                    progressParameters.ProgressState.Completed = progressParameters.Count;

                    progressParameters.ProgressProvider.Report(progressParameters.ProgressState);

                    progressParameters.Count++;
                }
            }
        }

        /// <summary>
        /// Fetches a single endpoint as a JObject, using the caller's queryparams rather than the
        /// pagination filter. If the request or parsing fails, the empty JObject created at the
        /// start is returned and the failure is only logged.
        /// </summary>
        public async Task<JObject> GetResourceAsync(string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1", Dictionary<string, string> queryparams = null)
        {
            JObject jObjectResult = new JObject();
            await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} - {endPoint}."))
                {
                    var paginationFilter = GetPaginationFilterForEndpoint(endPoint);
                    jObjectResult = await (await RubrikConnector.GetAsync(endPoint, cancellationToken, version, queryparams)).ToJObject();
                    Logger.Log(LogLevel.Debug, endPoint + " " + string.Join(",", jObjectResult));
                    UpdateProgressParams(progressParameters);

                    // Records one item when a JObject was parsed and zero when the conversion
                    // produced null.
                    scope.Completed(jObjectResult == null ? 0 : 1);
                }
            }).ConfigureAwait(false);

            return jObjectResult;
        }

        /// <summary>
        /// Fetches one endpoint with the merged pagination filter as query parameters and returns
        /// the parsed PaginationResponse. On failure it returns the new PaginationResponse created
        /// at the start.
        /// </summary>
        public async Task<PaginationResponse> GetAPIReponseListAsync(string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            PaginationResponse responseData = new PaginationResponse();
            await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} - {endPoint}."))
                {
                    var paginationFilter = GetPaginationFilterForEndpoint(endPoint);
                    responseData = await (await RubrikConnector.GetAsync(endPoint, cancellationToken, version, paginationFilter)).ToPaginatedResponse();
                    Logger.Log(LogLevel.Debug, $"{endPoint} {responseData}");
                    UpdateProgressParams(progressParameters);

                    scope.Completed(responseData.Data.Count);
                }
            }).ConfigureAwait(false);

            return responseData;
        }
        /// <summary>
        /// Same request as GetAPIReponseListAsync, but the body is parsed into a list of JObjects.
        /// On failure the result is an empty list.
        /// </summary>
        public async Task<List<JObject>> GetResourceJObjectAsync(string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            List<JObject> responseData = new List<JObject>();
            await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} - {endPoint}."))
                {
                    var paginationFilter = GetPaginationFilterForEndpoint(endPoint);
                    responseData = await (await RubrikConnector.GetAsync(endPoint, cancellationToken, version, paginationFilter)).ToJObjectList();
                    Logger.Log(LogLevel.Debug, $"{endPoint} {responseData}");
                    UpdateProgressParams(progressParameters);

                    scope.Completed(responseData.Count);
                }
            }).ConfigureAwait(false);

            return responseData;
        }
        /// <summary>
        /// Uses the connector's pagination-aware GET and returns only the Data list of the parsed
        /// response. On failure it returns Data from the new PaginationResponse created at the
        /// start.
        /// </summary>
        public async Task<List<JObject>> GetPaginatedResourceListAsync(string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            PaginationResponse paginationResponse = new PaginationResponse();
            await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Config History)."))
                {
                    var paginationFilter = GetPaginationFilterForEndpoint(endPoint);
                    paginationResponse = await (await RubrikConnector.GetWithPaginationAsync(endPoint, cancellationToken, version, paginationFilter)).ToPaginatedResponse();

                    Logger.Log(LogLevel.Debug, endPoint + " " + string.Join(",", paginationResponse.Data));
                    UpdateProgressParams(progressParameters);
                    scope.Completed(paginationResponse.Data.Count);
                }
            }).ConfigureAwait(false);

            return paginationResponse.Data;
        }
        /// <summary>
        /// Issues one request per id by replacing the "{id}" placeholder in endPoint, for example
        /// "/vm/{id}" with id "a1" becomes "/vm/a1". Results land in a ConcurrentBag, so their
        /// order does not follow ids.
        /// </summary>
        public async Task<List<JObject>> GetResourceListAsync(IEnumerable<string> ids, string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            System.Collections.Concurrent.ConcurrentBag<JObject> results = new System.Collections.Concurrent.ConcurrentBag<JObject>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} - {endPoint}.", StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} - {endPoint}."))
                {
                    // Select is lazy, so no request starts until Task.WhenAll enumerates the
                    // query. At that point a request starts for every id at once, with no limit on
                    // concurrency.
                    var workQuery = ids.Select(async id =>
                    {

                        // The inner handler isolates each id, so one failed request is logged and
                        // skipped while the others still complete.
                        await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
                        {
                            var response = await RubrikConnector.GetAsync(endPoint.Replace("{id}", id), cancellationToken, version);
                            var result = await response.ToJObject();
                            results.Add(result);

                            Logger.Log(LogLevel.Debug, $"{endPoint} {response}");
                        }).ConfigureAwait(false);
                    });

                    // If any request is cancelled, WhenAll throws a cancellation exception. The
                    // outer handler logs and rethrows it, so the partial results are not returned.
                    await Task.WhenAll(workQuery).ConfigureAwait(false);
                    UpdateProgressParams(progressParameters);
                    // Counts only successful responses, so ids whose request failed are not
                    // included.
                    scope.Completed(results.Count);
                }
            }).ConfigureAwait(false);

            return results.ToList();
        }

        /// <summary>
        /// Per-id variant of the paginated fetch. Each id gets its own pagination-aware request
        /// with the merged filter. The Data lists of all successful responses are flattened into
        /// one list in no fixed order.
        /// </summary>
        public async Task<List<JObject>> GetPaginatedResourceListAsync(IEnumerable<string> ids, string endPoint, ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            var responses = new ConcurrentBag<PaginationResponse>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} - {endPoint}", StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} - {endPoint}."))
                {
                    var workQuery = ids.Select(async id =>
                    {
                        await HandleExceptionAsync(GetErrorMessage(endPoint), StatusType.Warning, async () =>
                        {
                            var paginationFilter = GetPaginationFilterForEndpoint(endPoint);
                            var httpResponse = await RubrikConnector.GetWithPaginationAsync(endPoint.Replace("{id}", id), cancellationToken, version, paginationFilter);
                            var response = await httpResponse.ToPaginatedResponse();


                                responses.Add(response);

                            Logger.Log(LogLevel.Debug, $"{endPoint} {httpResponse}");
                        }).ConfigureAwait(false);
                    });

                    await Task.WhenAll(workQuery).ConfigureAwait(false);
                    UpdateProgressParams(progressParameters);
                    scope.Completed(responses.Count);
                }
            }).ConfigureAwait(false);

            // Ids whose request failed contribute nothing, so the list may hold fewer entries than
            // expected.
            return responses.SelectMany(x => x.Data).ToList();
        }

        /// <summary>
        /// Load the Snapshot Storage Statistics for the given Snapshot list.   Each Snapshot is called in an
        /// individual REST call in parallel.
        /// </summary>
        /// <param name="snapshotResponse"></param>
        /// <param name="progressParameters"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of snapshot storage statistics</returns>
        public async Task<List<JObject>> GetSnapshotStorageStats(List<JObject> snapshotResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Takes the ids of the given snapshot objects and fetches the storage statistics for
            // each one in parallel from a fixed endpoint and version. Failures for individual
            // snapshots are logged and skipped.
            var snapshotStats = new ConcurrentBag<JObject>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Snapshot Storage Stats).", StatusType.Warning, async () =>
            {
                using (LoggerScope scope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Snapshot Storage Stats)."))
                {
                    // Snapshot objects with no "id", or an empty one, are skipped before any
                    // request is made.
                    var workQuery = GetIdsForResource(snapshotResponse).Select(async id =>
                    {

                        await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Snapshot Storage Stats).", StatusType.Warning, async () =>
                        {
                            // The path and version are fixed here, so this method ignores any
                            // version or endpoint settings used by the other helpers.
                            var response = await RubrikConnector.GetAsync("/snapshot/{id}/storage/stats".Replace("{id}", id), cancellationToken, "/api/v1");
                            var result = await response.ToJObject();
                            snapshotStats.Add(result);

                            Logger.Log(LogLevel.Debug, $"/snapshot/{{id}}/storage/stats {result}");
                        }).ConfigureAwait(false);
                    });

                    await Task.WhenAll(workQuery);
                    UpdateProgressParams(progressParameters);
                    scope.Completed(snapshotStats.Count);
                }
            }).ConfigureAwait(false);

            return snapshotStats.ToList();
        }

        /// <summary>
        /// Reads the "id" property of each object as a string. Objects where it is missing or empty
        /// are dropped. The sequence is lazy and is evaluated each time it is enumerated.
        /// </summary>
        protected IEnumerable<string> GetIdsForResource(List<JObject> rawData)
        {
            return rawData.Select(id => id.Value<string>("id")).Where(id => !string.IsNullOrEmpty(id));
        }

        /// <summary>
        /// Gets the name of the error message.
        /// </summary>
        /// <returns></returns>
        private string GetErrorMessage(string endPoint)
        {
            // The context message is built from the resource description and the endpoint, and
            // HandleException later appends the exception text to it.
            return $"Error gathering the {ResourceType.Description} - {endPoint}.";
        }

        /// <summary>
        /// Looks up this ResourceType's filters and takes the first entry whose Endpoint exactly
        /// matches endPoint. If nothing matches, Config.PaginationFilter is returned as is.
        /// </summary>
        private Dictionary<string, string> GetPaginationFilterForEndpoint(string endPoint)
        {
            CollectorParameters instanceFilters = null;

            if (Config.CollectorFilters.TryGetValue(ResourceType, out var list))
            {
                instanceFilters = list.FirstOrDefault(p => p.Endpoint == endPoint);
            }

            if (instanceFilters == null)
            {
                return Config.PaginationFilter;
            }

            // Merge: Start with PaginationFilter, then overlay QueryParams
            var mergedParams = new Dictionary<string, string>(Config.PaginationFilter);
            // The copy made above is what changes here, so Config.PaginationFilter itself is not
            // modified by the overlay.
            foreach (var param in instanceFilters.QueryParams)
            {                
                mergedParams[param.Key] = param.Value;
            }

            return mergedParams;

        }

        /// <summary>
        /// Standard dispose pattern: calls the overridable Dispose(bool) and suppresses
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Hook for derived collectors to release their own resources. The base class holds nothing
        /// that needs disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
