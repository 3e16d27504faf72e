/*
 * Gathers cluster statistics by turning each query into a named task through the base class's
 * GetResource. That call receives a resource name, an endpoint path, the shared progress
 * parameters, the cancellation token and, for filtered queries, a dictionary of query parameters.
 * Collect is an iterator, so each task is created only when the caller advances the enumeration to
 * it, and any time window is computed at that moment rather than when Collect is first called. The
 * private helpers differ only in their endpoint and in which query parameters they fill from the
 * filter value passed in.
 */
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static GartaTro.Collector.Cohesity.Utilities.ExtensionMethods.UnixTimeStamps;

namespace GartaTro.Collector.Cohesity.Collectors
{
  /// <summary>
  /// Collects cluster statistics; several endpoints are queried once per filter value, each as its
  /// own named resource.
  /// </summary>
  public class StatsCollector : CollectorBase
  {
    public override string Collector => "Stats";

    public StatsCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) : base(config, logger, cohesityConnector)
    {}

    /// <summary>
    /// Yields sixteen tasks: four unfiltered queries, two files queries, four run-status queries,
    /// two provider queries, three vault-run queries and one restores query. Every name passed to
    /// GetResource is distinct, so no two results share a resource name.
    /// </summary>
    public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      // The first four queries send no query parameters.
      yield return GetResource("Storage", "/stats/storage", progressParameters, cancellationToken);
      yield return GetResource("ProtectionSummary", "/stats/protectionSummary", progressParameters, cancellationToken);
      yield return GetResource("Vaults", "/stats/vaults", progressParameters, cancellationToken);
      yield return GetResource("ProtectionLastRun", "/stats/protectionRuns/lastRun", progressParameters, cancellationToken);

      // Same endpoint twice, differing only in entityType, so each result keeps a distinct
      // resource name.
      yield return GetFilesStats("Files_kClusterRunType", "kCluster", progressParameters, cancellationToken);
      yield return GetFilesStats("Files_kStorageDomainRunType", "kStorageDomain", progressParameters, cancellationToken);

      // One request per run status, each limited to the last seven days.
      yield return GetProtectionRunsStats("Files_kSuccessStatus", "kSuccess", progressParameters, cancellationToken);
      yield return GetProtectionRunsStats("Files_kWarningrStatus", "kWarning", progressParameters, cancellationToken);
      yield return GetProtectionRunsStats("Files_kCanceledStatus", "kCanceled", progressParameters, cancellationToken);
      yield return GetProtectionRunsStats("Files_kFailureStatus", "kFailure", progressParameters, cancellationToken);

      yield return GetVaultsProvidersStats("VaultsProviders_kArchivedRunType", "kArchived", progressParameters, cancellationToken);
      yield return GetVaultsProvidersStats("VaultsProviders_kRestoredRunType", "kRestored", progressParameters, cancellationToken);

      yield return GetVaultsRunsStats("VaultsRuns_kArchiveRunType", "kArchive", progressParameters, cancellationToken);
      yield return GetVaultsRunsStats("VaultsRuns_kRestoreRunType", "kRestore", progressParameters, cancellationToken);
      yield return GetVaultsRunsStats("VaultsRuns_kCloudSpinRunType", "kCloudSpin", progressParameters, cancellationToken);

      yield return GetRestoresStats(progressParameters, cancellationToken);
    }

    /// <summary>
    /// The group argument becomes the only query parameter, entityType, so the first call asks
    /// /stats/files with entityType set to kCluster under the name Files_kClusterRunType.
    /// </summary>
    private Task<CollectorResponse> GetFilesStats(string name, string group, ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      var queryParams = new Dictionary<string, string>
      {
        { "entityType", group }
      };

      return GetResource(name, "/stats/files", progressParameters, cancellationToken, queryParams);
    }

    /// <summary>
    /// The group argument is sent as status. For example, if the current time converts to
    /// 1,700,000,000 seconds, endTimeUsecs is 1700000000000000 and startTimeUsecs is 604,800
    /// seconds earlier, 1699395200000000. The 1000000L literal keeps the product in 64-bit
    /// arithmetic, which values of this size need.
    /// </summary>
    private Task<CollectorResponse> GetProtectionRunsStats(string name, string group, ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      // Parameters named Usecs get values from ToUnixTimeSeconds scaled to microseconds; the window
      // is seven days ending now, taken from local time.
      var queryParams = new Dictionary<string, string>
      {
        { "status", group },
        {"startTimeUsecs", (DateTime.Now.AddDays(-7).ToUnixTimeSeconds() * 1000000L).ToString() },
        {"endTimeUsecs", (DateTime.Now.ToUnixTimeSeconds() * 1000000L).ToString() }
      };

      return GetResource(name, "/stats/protectionRuns", progressParameters, cancellationToken, queryParams);
    }

    /// <summary>
    /// The group argument is sent as runType, with no time window or interval.
    /// </summary>
    private Task<CollectorResponse> GetVaultsProvidersStats(string name, string group, ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      var queryParams = new Dictionary<string, string>
      {
        { "runType", group }
      };

      return GetResource(name, "/stats/vaults/providers", progressParameters, cancellationToken, queryParams);
    }

    /// <summary>
    /// Uses the same runType parameter as the providers query, but adds the seven-day window.
    /// DateTime.Now is read separately for the start and the end, so the window can exceed seven
    /// days by the moment between the two reads.
    /// </summary>
    private Task<CollectorResponse> GetVaultsRunsStats(string name, string group, ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      // Daily buckets over the seven days up to now.
      var queryParams = new Dictionary<string, string>
      {
        { "runType", group },
        {"startTimeUsecs", (DateTime.Now.AddDays(-7).ToUnixTimeSeconds() * 1000000L).ToString() },
        {"endTimeUsecs", (DateTime.Now.ToUnixTimeSeconds() * 1000000L).ToString() },
        { "interval", "kDay" }
      };

      return GetResource(name, "/stats/vaults/runs", progressParameters, cancellationToken, queryParams);
    }

    /// <summary>
    /// Takes no filter value, so it yields a single resource always named Restores.
    /// </summary>
    private Task<CollectorResponse> GetRestoresStats(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      // Same seven-day window as the run statistics, without a status filter.
      var queryParams = new Dictionary<string, string>
      {
        {"startTimeUsecs", (DateTime.Now.AddDays(-7).ToUnixTimeSeconds() * 1000000L).ToString() },
        {"endTimeUsecs", (DateTime.Now.ToUnixTimeSeconds() * 1000000L).ToString() }
      };

      return GetResource("Restores", "/stats/restores", progressParameters, cancellationToken, queryParams);
    }
  }
}
