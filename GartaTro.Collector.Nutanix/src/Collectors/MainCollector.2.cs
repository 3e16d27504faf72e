/*
 * Runs every registered collector one after another and gathers their responses into one
 * NutanixResources result, reporting progress along the way. The HyperV VM and disk collectors are
 * held out of the main pass and run only when the VirtualMachines or VirtualDisks results are
 * missing or empty. A single ProgressParameters instance, sized by summing each collector's active
 * endpoint count, is passed to every collector so its count advances across all of them, and a
 * final report marks completion. Disposing this object disposes each collector it was given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Collectors
{
  [ExcludeFromCodeCoverage]
  public class MainCollector : IMainCollector
  {
    private readonly List<ICollector> _collectors;
    /// <summary>
    /// One stopwatch serves all collectors through Restart, which works because collectors run one
    /// at a time.
    /// </summary>
    private readonly Stopwatch _individualCollectorTimer = new Stopwatch();

    public MainCollector(Config config, ILogger logger, IClientFactory clientFactory, List<ICollector> collectors)
    {
      Guard.ArgumentIsNotNull(config, nameof(config));
      Guard.ArgumentIsNotNull(logger, nameof(logger));
      Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

      // The list is kept as given; a null list fails at ForEach with NullReferenceException, and a
      // null element fails the guard.
      _collectors = collectors;
      _collectors.ForEach(c => Guard.ArgumentIsNotNull(c, nameof(c)));
      Logger = logger;
    }

    public async Task<NutanixResources> GetResourcesAsync(IProgress<IProgressDetails> collectorProgress, bool collectStats, CancellationToken cancellationToken)
    {
      Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

      // progressState is returned separately so CompleteProgressBar can finalise the same object
      // the collectors reported through.
      var (total, progress, progressState) = SetupProgressBar(collectorProgress);
      Logger.Log(LogLevel.Info, $"Nutanix Collector BEGIN: collectStats: {collectStats}");

      // A deferred query; leaving out the HyperV types keeps them for the fallback step only.
      var collectorList = _collectors
        .Where(c => c.ResourceType != NutanixResourceType.HypervDisks)
        .Where(c => c.ResourceType != NutanixResourceType.HypervVms);

      Stopwatch overallTimer = Stopwatch.StartNew();

      // Sequential execution
      Logger.Log(LogLevel.Info, "Using sequential execution of all collector tasks");
      var sequentialCollectorResults = new List<CollectorResponseBase>();

      // Collectors are awaited in turn, so an exception escaping one, such as rethrown
      // cancellation, skips the rest and propagates.
      sequentialCollectorResults.AddRange(await RunCollectorTasks(progress, collectStats, collectorList, cancellationToken));
      // Has to follow the main pass because it inspects that pass's results to decide on the
      // fallbacks.
      await CheckRunV1Collections(progress, collectStats, sequentialCollectorResults, cancellationToken);

      // Prints whole seconds plus three-digit milliseconds; for example, 12045 ms logs as 12.045
      // seconds.
      Logger.Log(LogLevel.Info, $"Completed sequential execution of all collector tasks in {(int)overallTimer.Elapsed.TotalSeconds}.{overallTimer.Elapsed.Milliseconds:D3} seconds");

      CompleteProgressBar(collectorProgress, progressState, total);
      return new NutanixResources(sequentialCollectorResults);
    }

    private async Task<List<CollectorResponseBase>> RunCollectorTasks(ProgressParameters progress, bool collectStats, IEnumerable<ICollector> collectors, CancellationToken cancellationToken)
    {
      var collectorResults = new List<CollectorResponseBase>();
      foreach (ICollector collector in collectors)
      {
        _individualCollectorTimer.Restart();
        collectorResults.Add(await collector.InvokeAsync(progress, collectStats, cancellationToken));
        _individualCollectorTimer.Stop();

        Logger.Log(LogLevel.Info, $"Completed sequential execution of {collector.ResourceType} collector task in {(int)_individualCollectorTimer.Elapsed.TotalSeconds}.{_individualCollectorTimer.Elapsed.Milliseconds:D3} seconds");
      }

      return collectorResults;
    }

    /// <summary>
    /// Only the first response of each v2 type is checked, and a TotalItems of zero or less
    /// triggers the fallback just as a missing response does. The fallback response is appended to
    /// the same list that becomes the final result.
    /// </summary>
    private async Task CheckRunV1Collections(ProgressParameters progress, bool collectStats, List<CollectorResponseBase> collectorResults, CancellationToken cancellationToken)
    {
      var VMResults = collectorResults.FirstOrDefault(r => r.ResourceType == NutanixResourceType.VirtualMachines);

      if (VMResults == null || VMResults.TotalItems <= 0)
        {
        Logger.Log(LogLevel.Info, $"No {NutanixResourceType.VirtualMachines} returned from v2 API call, gathering {NutanixResourceType.HypervVms} via v1 API");
        // Looks in _collectors rather than the filtered sequence, because the main pass excluded
        // this type.
        var hypervVmsCollector = _collectors.FirstOrDefault(c => c.ResourceType == NutanixResourceType.HypervVms);
        if (hypervVmsCollector == null)
        {
          Logger.Log(LogLevel.Info, $"No {NutanixResourceType.HypervVms} collector has been run. If this Collector was expected, check if the Nutanix V1 Calls feature is enabled.");
        }
        else
        {
          collectorResults.Add(await hypervVmsCollector.InvokeAsync(progress, collectStats, cancellationToken));
        }
      }

      var diskResults = collectorResults.FirstOrDefault(r => r.ResourceType == NutanixResourceType.VirtualDisks);

      if (diskResults == null || diskResults.TotalItems <= 0)
        {
        Logger.Log(LogLevel.Info, $"No {NutanixResourceType.VirtualDisks} returned from v2 API call, gathering {NutanixResourceType.HypervDisks} via v1 API");
        var hypervDisksCollector = _collectors.FirstOrDefault(c => c.ResourceType == NutanixResourceType.HypervDisks);
        if (hypervDisksCollector == null)
        {
          Logger.Log(LogLevel.Info, $"No {NutanixResourceType.HypervDisks} collector has been run. If this Collector was expected, check if the Nutanix V1 Calls feature is enabled.");
        }
        else
        {
          collectorResults.Add(await hypervDisksCollector.InvokeAsync(progress, collectStats, cancellationToken));
        }
      }
    }

    private static void CompleteProgressBar(IProgress<IProgressDetails> collectorProgress, ProgressState progress, int total)
    {
      // Completed is forced to total because the shared count can fall short, for instance when
      // fallback collectors counted in the total never run.
      progress.Completed = total;
      progress.Message = "Complete";
      collectorProgress.Report(progress); // final done message
    }

    private (int total, ProgressParameters progress, ProgressState progressState) SetupProgressBar(IProgress<IProgressDetails> collectorProgress)
    {
      // The sum includes the HyperV fallback collectors even though they may not run.
      var total = _collectors.Sum(c => c.GetTotalActiveEndpoints());
      var progressState = new ProgressState
      {
        Total = total,
        Message = "Start collecting data",
        Source = ""
      };

      ProgressParameters progress = new ProgressParameters
      {
        ProgressProvider = collectorProgress,
        ProgressState = progressState,
        Count = 0
      };
      return (total, progress, progressState);
    }

    #region Dispose

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Only managed cleanup is done, and only when called from Dispose().
      if (!disposing) return;
      foreach (var value in _collectors)
        value.Dispose();
    }

    protected ILogger Logger { get; }

    #endregion

  }
}
