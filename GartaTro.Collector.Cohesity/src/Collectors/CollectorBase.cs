/*
 * Base for collectors that pull resources through the Cohesity connector. A subclass's Collect
 * yields tasks built by GetResource or GetResourceByGroups. Each task runs its connector call
 * inside HandleExceptionAsync, logs it within a LoggerScope and advances a progress counter that
 * all tasks share. A failure other than cancellation is logged and the task still returns a
 * CollectorResponse, with a null Stream; cancellation is logged and rethrown.
 */
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Exceptions;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;
using GartaTro.Collector.Cohesity.Utilities.Status;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Cohesity.Collectors
{
  public abstract class CollectorBase : ICollector
  {
    public abstract string Collector { get; }

    public abstract IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken);

    public Configurations.IConfig Config { get; }

    protected ILogger Logger { get; }

    protected ICohesityConnector CohesityConnector { get; }

    protected CollectorBase(Configurations.IConfig config, ILogger logger, ICohesityConnector cohesityConnector)
    {
      Guard.ArgumentIsNotNull(config, nameof(config));
      Guard.ArgumentIsNotNull(logger, nameof(logger));
      Guard.ArgumentIsNotNull(cohesityConnector, nameof(cohesityConnector));
      Config = config;
      Logger = logger;
      CohesityConnector = cohesityConnector;
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Fetches one endpoint and wraps the result; if the call throws anything but cancellation,
    /// stream stays null and the response is still returned, so consumers must expect a null
    /// Stream.
    /// </summary>
    protected async Task<CollectorResponse> GetResource(string resource, string endpoint, ProgressParameters progressParameters, CancellationToken cancellationToken, IDictionary<string, string> queryParams = null)
    {
      Stream stream = null;

      await HandleExceptionAsync($"Error gathering the {Collector} - {endpoint}", StatusType.Warning, async () =>
      {
        using (LoggerScope loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {Collector} - {endpoint}"))
        {
          stream = await CohesityConnector.GetAsync(endpoint, cancellationToken, queryParams);
          UpdateProgress(progressParameters);
          // Reports 1 item when a stream came back and 0 when the connector returned null.
          loggerScope.Completed(stream == null ? 0 : 1);
        }
      }).ConfigureAwait(false);

      return new CollectorResponse
      {
        Collector = Collector,
        Resource = resource,
        Stream = stream
      };
    }

    /// <summary>
    /// Sends one request per group value, all at once, and merges each response's JSON object into
    /// one list streamed as a single resource. For groups "a" and "b" it sends two requests, with
    /// groupParameter set to each, and returns a two-element list. Any failure, including one in
    /// getGroups, leaves stream null.
    /// </summary>
    protected async Task<CollectorResponse> GetResourceByGroups(string resource, string endpoint, Func<Task<IEnumerable<string>>> getGroups, string groupParameter, ProgressParameters progressParameters, CancellationToken cancellationToken, IDictionary<string, string> queryParams = null)
    {
      Stream stream = null;

      await HandleExceptionAsync($"Error processing the {Collector} - {endpoint}", StatusType.Warning, async () =>
      {
        using (LoggerScope loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {Collector} - {endpoint}"))
        {
          IEnumerable<string> groups = await getGroups();

          async Task<Stream> requestResourceByGroup(string group)
          {
            // Sets groupParameter to this group's value, creating the dictionary when the caller
            // passed none.
            CreateOrAppendToQueryParams(ref queryParams, groupParameter, group);
            return await CohesityConnector.GetAsync(endpoint, cancellationToken, queryParams).ConfigureAwait(false);
          }
          // With no groups, WhenAll completes at once with an empty array, and the merged stream
          // holds an empty list.
          Stream[] streams = await Task.WhenAll(groups.Select(requestResourceByGroup));
          // Progress advances once for the whole grouped resource, not once per group.
          UpdateProgress(progressParameters);

          loggerScope.Completed(streams.Count());

          List<JObject> results = streams.Select((s) => s.ToJObject()).ToList();

          stream = results.ToStream();
        }
      }).ConfigureAwait(false);

      return new CollectorResponse
      {
        Collector = Collector,
        Resource = resource,
        Stream = stream
      };
    }

    /// <summary>
    /// Locks the shared instance because concurrent tasks update it. It reports the current Count
    /// as Completed and then increments it: with Count 3 the report shows 3 and Count becomes 4.
    /// Without a ProgressProvider nothing changes, Count included.
    /// </summary>
    protected void UpdateProgress(ProgressParameters progressParams)
    {
      lock (progressParams)
      {
        if (progressParams.ProgressProvider != null)
        {
          progressParams.ProgressState.Message = $"Gathering {Collector}";
          progressParams.ProgressState.Completed = progressParams.Count;
          progressParams.ProgressProvider.Report(progressParams.ProgressState);
          progressParams.Count++;
        }
      }
    }

    protected async Task HandleExceptionAsync(string message, StatusType statusOnError, Func<Task> action, Action<CollectorException> customizeException = null)
    {
      Guard.ArgumentIsNotNull(action, nameof(action));

      if (statusOnError != StatusType.Error && statusOnError != StatusType.Warning)
      {
        throw new ArgumentException("You can only set Error or Warning", nameof(statusOnError));
      }
      try
      {
        await action().ConfigureAwait(false);
      }
      catch (OperationCanceledException e)
      {
        // Cancellation is logged, then rethrown so the awaiting caller sees it instead of a
        // response with a null stream.
        HandleException(message, statusOnError, customizeException, e);
        throw;
      }
      catch (AggregateException e)
      {
        HandleException(message, statusOnError, customizeException, e);
      }
      catch (Exception e)
      {
        HandleException(message, statusOnError, customizeException, e);
      }
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// ref lets a null dictionary be replaced by a new one that the caller's variable then holds;
    /// an existing key is overwritten.
    /// </summary>
    private void CreateOrAppendToQueryParams(ref IDictionary<string, string> queryParams, string key, string value)
    {
      if (queryParams == null)
      {
        queryParams = new Dictionary<string, string>();
      }
      queryParams[key] = value;
    }

    /// <summary>
    /// Prefixes the message to the exception's text, tags it with the collector name and lets the
    /// caller adjust it. It logs the whole exception when stack traces are enabled, otherwise only
    /// the inner message.
    /// </summary>
    private void HandleException<T>(string message, StatusType statusOnError, Action<CollectorException> customizeException, T exception) where T : Exception
    {
      var ex = new CollectorException($"{message} {exception.Message}", exception).AddResourceType(Collector);

      if (customizeException != null)
      {
        customizeException(ex);
      }

      if (Config.IsStackTraceEnabled)
      {
        Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, ex);
      }
      else
      {
        Logger.Log(statusOnError == StatusType.Error ? LogLevel.Error : LogLevel.Warning, ex.InnerException?.Message);
      }
    }
  }
}
