/*
 * Shared base for typed collectors that holds the configuration, logger and client factory. It
 * answers per-endpoint questions from Config.CollectorFilters: whether an endpoint is enabled, and
 * which query parameters to send, with metrics split over several requests. Collection steps run
 * through HandleExceptionAsync, so most failures are logged rather than ending the run. Subclasses
 * supply ResourceType, InvokeAsync and GetTotalActiveEndpoints, and the non-generic ICollector
 * entry point forwards to the typed InvokeAsync.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Utilities.Extensions;


namespace GartaTro.Collector.Nutanix.Collectors
{
    [ExcludeFromCodeCoverage]
    public abstract class CollectorBase<TResponse> : ICollector<TResponse>
        where TResponse : CollectorResponseBase
    {
        protected CollectorBase(Config config, ILogger logger, IClientFactory clientFactory)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

            Config = config;
            Logger = logger;
            ClientFactory = clientFactory;
        }

        public abstract ResourceType ResourceType { get; }
        public Config Config { get; }

        /// <summary>
        /// An endpoint is disabled only when its resource type has a filter list and the first
        /// entry with an equal Endpoint string has Enabled false. Everything else, including an
        /// endpoint not listed, is enabled.
        /// </summary>
        public bool IsEnabled(string endpoint)
        {
            var collectorParameter = Config.CollectorFilters.ContainsKey(ResourceType) 
                ? Config.CollectorFilters[ResourceType].FirstOrDefault(e => e.Endpoint.Equals(endpoint)) 
                : null;

            return collectorParameter == null || collectorParameter.Enabled;
        }

        /// <summary>
        /// Without a matching filter entry, the method returns the dictionary passed in (or a new
        /// empty one), not a copy. With a match, it returns a new dictionary of the caller's pairs
        /// plus the entry's QueryParams. A key present in both makes ToDictionary throw
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetQueryParameters(string endpoint, Dictionary<string, string> parametersDictionary = null)
        {
            var parameters = parametersDictionary ?? new Dictionary<string, string>();

            if (Config.CollectorFilters.ContainsKey(ResourceType))
            {
                var collectorParameter = Config.CollectorFilters[ResourceType].FirstOrDefault(p => p.Endpoint == endpoint);
                if (collectorParameter != null)
                {
                    parameters = parameters.Concat(collectorParameter.QueryParams).ToDictionary(x => x.Key, x => x.Value);
                }
            }

            return parameters;
        }

        public List<Dictionary<string, string>> CreateMetricsDictionaries(string endpoint)
        {
            List<Dictionary<string, string>> metricsDictionaries = new List<Dictionary<string, string>>();

            var generalDictionary = GetQueryParameters(endpoint);
            // The configured parameters must contain a metrics key, or the indexer throws
            // KeyNotFoundException.
            var metricChunks = generalDictionary["metrics"].SplitCommaStringInChunks(5);
            foreach (var chunk in metricChunks)
            {
                // Each chunk gets its own copy of every parameter. If the metrics value splits
                // into three chunks, three dictionaries result that differ only in metrics.
                var chunkedDictionary = generalDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
                chunkedDictionary["metrics"] = chunk;

                metricsDictionaries.Add(chunkedDictionary);
            }

            return metricsDictionaries;
        }

        Task<CollectorResponseBase> ICollector.InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // The continuation also runs when the typed task faults, so reading t.Result rethrows
            // that failure as AggregateException. If the token is cancelled first, the returned
            // task is cancelled.
            return InvokeAsync(progressParameters, collectStats, cancellationToken).ContinueWith(t => (CollectorResponseBase)t.Result, cancellationToken);
        }

        protected ILogger Logger { get; }
        protected IClientFactory ClientFactory { get; }

        /// <summary>
        /// Wraps any failure in a CollectorException tagged with ResourceType, and
        /// customizeException can add data before it is logged at Error or Warning. Cancellation is
        /// rethrown so the caller stops. Every other exception is swallowed after logging, so the
        /// awaiting collector carries on.
        /// </summary>
        protected async Task HandleExceptionAsync(string message, StatusType statusOnError, Func<Task> action, Action<CollectorException> customizeException = null)
        {
            // Runs outside the try, so a null action or a status other than Error or Warning
            // reaches the caller instead of being logged.
            ExceptionParameterCheck(action, statusOnError);

            try
            {
                await action().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                var newEx = new CollectorException(
                        message + " " + ex.Message,
                        ex)
                    .AddResourceType(ResourceType);
                customizeException?.Invoke(newEx);

                LogStackTrace(newEx, statusOnError);

                throw;

            }
            catch (AggregateException ex)
            {
                var newEx = new CollectorException(
                        message + " " + ex.Message,
                        ex)
                    .AddResourceType(ResourceType);
                customizeException?.Invoke(newEx);

                LogStackTrace(newEx, statusOnError);
            }
            catch (Exception ex)
            {
                var newEx = new CollectorException(
                        message + " " + ex.Message,
                        ex)
                    .AddResourceType(ResourceType);
                customizeException?.Invoke(newEx);

                LogStackTrace(newEx, statusOnError);
            }
        }

        private void ExceptionParameterCheck(Func<Task> action, StatusType statusOnError)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            if (statusOnError != StatusType.Error && statusOnError != StatusType.Warning)
                throw new ArgumentException(@"You can only set Error or Warning", nameof(statusOnError));
        }

        /// <summary>
        /// With stack traces on, the whole wrapper exception goes to the logger. Otherwise only the
        /// inner exception's message does, so data added through customizeException is left out of
        /// that call.
        /// </summary>
        private void LogStackTrace(Exception newEx, StatusType statusOnError)
        {
            if (Config.IsStackTraceEnabled)
                Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, newEx);
            else
                Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, newEx.InnerException?.Message);
        }

        /// <summary>
        /// Does nothing without a ProgressProvider. Completed is set before Count is incremented:
        /// with Count 3 the report shows 3 and Count becomes 4. detail is appended straight after
        /// the description, so it needs its own leading space.
        /// </summary>
        public void ReportProgress(ProgressParameters progressParameters, string detail = "")
        {
            if (progressParameters.ProgressProvider != null)
            {
                progressParameters.ProgressState.Message = "Gathering " + ResourceType.Description + detail + ".";
                progressParameters.ProgressState.Completed = progressParameters.Count;
                progressParameters.ProgressProvider.Report(progressParameters.ProgressState);
                progressParameters.Count++;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public abstract Task<TResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken);

        public abstract int GetTotalActiveEndpoints();
    }
}
