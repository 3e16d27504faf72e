/*
 * Provides shared plumbing for collectors that each gather one resource type. It covers
 * per-endpoint enable checks and query parameters read from the config's collector filters,
 * splitting of the metrics parameter, exception wrapping and logging, and progress reporting.
 * Subclasses supply ResourceType, InvokeAsync and GetTotalActiveEndpoints, and the helpers key
 * every config lookup and message on ResourceType. The typed InvokeAsync result is exposed through
 * the non-generic ICollector interface by casting once the task completes. Work run through
 * HandleExceptionAsync has failures logged at Error or Warning and swallowed, except cancellation,
 * which is rethrown.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors
{
  [ExcludeFromCodeCoverage]
  public abstract class CollectorBase<TResponse> : ICollector<TResponse>, IDisposable where TResponse : CollectorResponseBase
  {
    /// <summary>
    /// Selects this collector's entry in Config.CollectorFilters and labels wrapped exceptions and
    /// progress messages.
    /// </summary>
    public abstract ResourceType ResourceType { get; }
    public abstract Task<TResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken);
    /// <summary>
    /// The main collector sums these counts into the progress total that ReportProgress advances
    /// toward.
    /// </summary>
    public abstract int GetTotalActiveEndpoints();

    protected CollectorBase(Config config, ILogger logger, IClientFactory clientFactory)
    {
      Guard.ArgumentIsNotNull(config, nameof(config));
      Guard.ArgumentIsNotNull(logger, nameof(logger));
      Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

      Config = config;
      Logger = logger;
      ClientFactory = clientFactory;
    }

    public Config Config { get; }
    /// <summary>
    /// An endpoint counts as enabled unless this resource type's filters hold an entry with an
    /// exactly equal endpoint string whose Enabled is false. A missing resource type or endpoint
    /// entry means enabled, and only the first matching entry is consulted.
    /// </summary>
    public bool IsEnabled(string endpoint)
    {
      var endpointToggle = Config.CollectorFilters.ContainsKey(ResourceType) ? Config.CollectorFilters[ResourceType].FirstOrDefault(e => e.Endpoint.Equals(endpoint)) : null;
      return endpointToggle == null || endpointToggle.Enabled;
    }

    /// <summary>
    /// Returns the caller's dictionary itself when no filter entry matches. Otherwise it returns a
    /// new dictionary holding the caller's pairs plus the entry's QueryParams; for example, {count:
    /// 10} combined with {metrics: "a,b"} yields both keys.
    /// </summary>
    public Dictionary<string, string> GetQueryParameters(string endpoint, Dictionary<string, string> parametersDictionary = null)
    {
      var queryParameters = parametersDictionary ?? new Dictionary<string, string>();
      if (Config.CollectorFilters.ContainsKey(ResourceType))
      {
        var endpointInfo = Config.CollectorFilters[ResourceType].FirstOrDefault(p => p.Endpoint == endpoint);
        if (endpointInfo != null)
        {
          // The caller's dictionary is left unmodified. A key present in both sources makes
          // ToDictionary throw ArgumentException.
          queryParameters = queryParameters.Concat(endpointInfo.QueryParams).ToDictionary(x => x.Key, x => x.Value);
        }
      }

      return queryParameters;
    }

    /// <summary>
    /// Builds one parameter set per chunk from SplitCommaStringInChunks (maxChunk 5) of the
    /// "metrics" value. Each set is a full copy of the configured parameters with only "metrics"
    /// replaced. The indexer throws KeyNotFoundException if the filters supply no "metrics" key.
    /// </summary>
    public List<Dictionary<string, string>> CreateMetricsDictionaries(string endpoint)
    {

      var queryParameterDictionaries = new List<Dictionary<string, string>>();

      var configDictionary = GetQueryParameters(endpoint);

      foreach (var metricChunk in configDictionary["metrics"].SplitCommaStringInChunks(maxChunk: 5))
      {
        // A fresh copy per chunk keeps each entry's metrics value independent of configDictionary
        // and of the other entries.
        var innerDictionary = configDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        innerDictionary["metrics"] = metricChunk;
        queryParameterDictionaries.Add(innerDictionary);
      }

      return queryParameterDictionaries;
    }

    Task<CollectorResponseBase> ICollector.InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
    {
      // Reading t.Result rethrows a faulted task's exception wrapped in AggregateException. The
      // continuation is cancelled if the token fires before it runs.
      return InvokeAsync(progressParameters, collectStats, cancellationToken).ContinueWith(t => (CollectorResponseBase)t.Result, cancellationToken);
    }

    protected ILogger Logger { get; }
    protected IClientFactory ClientFactory { get; }

    /// <summary>
    /// statusOnError is validated before the action runs. Cancellation is wrapped, logged and
    /// rethrown, while every other exception is logged and swallowed, so the caller continues with
    /// whatever state the action left. customizeException can enrich the wrapper before it is
    /// logged.
    /// </summary>
    protected async Task HandleExceptionAsync(string message, StatusType statusOnError, Func<Task> action, Action<CollectorException> customizeException = null)
    {
      ExceptionParameterCheck(action, statusOnError);
      try
      {
        await action().ConfigureAwait(false);
      }
      catch (OperationCanceledException ex)
      {
        var newEx = new CollectorException($"{message} {ex.Message}", ex).AddResourceType(ResourceType);
        customizeException?.Invoke(newEx);
        LogStackTrace(newEx, statusOnError);
        // Rethrows the original OperationCanceledException rather than the wrapper, so
        // cancellation still stops the caller.
        throw;
      }
      catch (AggregateException ex)
      {
        var newEx = new CollectorException($"{message} {ex.Message}", ex).AddResourceType(ResourceType);
        customizeException?.Invoke(newEx);
        LogStackTrace(newEx, statusOnError);
      }
      catch (Exception ex)
      {
        var newEx = new CollectorException($"{message} {ex.Message}", ex).AddResourceType(ResourceType);
        customizeException?.Invoke(newEx);
        LogStackTrace(newEx, statusOnError);
      }
    }

    private void ExceptionParameterCheck(Func<Task> action, StatusType statusOnError)
    {
      Guard.ArgumentIsNotNull(action, nameof(action));
      if (statusOnError != StatusType.Error && statusOnError != StatusType.Warning)
        throw new ArgumentException("You can only set Error or Warning", nameof(statusOnError));
    }

    /// <summary>
    /// With stack traces enabled, the whole wrapped exception is logged; otherwise only the inner
    /// exception's message is logged.
    /// </summary>
    private void LogStackTrace(Exception newEx, StatusType statusOnError)
    {
      if (Config.IsStackTraceEnabled)
      {
        Logger.Log((statusOnError == StatusType.Error) ? LogLevel.Error : LogLevel.Warning, newEx);
      }
      else
      {
        Logger.Log((statusOnError == StatusType.Error) ? LogLevel.Error : LogLevel.Warning, newEx.InnerException?.Message);
      }
    }

    /// <summary>
    /// Notify the progress that the collector is running 
    /// </summary>
    public void ReportProgress(ProgressParameters progressParameters, string detail = "")
    {
      if (progressParameters.ProgressProvider != null)
      {
        // Completed takes Count before the increment, so two reports show 0 and then 1 completed
        // and leave Count at 2. Count lives in the shared ProgressParameters, so it carries across
        // collectors. Without a provider, Count does not advance.
        progressParameters.ProgressState.Message = $"Gathering {ResourceType.Description}{detail}.";
        progressParameters.ProgressState.Completed = progressParameters.Count;
        progressParameters.ProgressProvider.Report(progressParameters.ProgressState);
        progressParameters.Count++;
      }
    }

    #region Dispose

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Empty here; subclasses override it to release their own resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    #endregion
  }
}
