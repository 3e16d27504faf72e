/*
 * Collects the cluster's physical disk list through the v4 cluster-management API and then fetches
 * average statistics for each disk, returning both together. InvokeAsync runs two steps in order:
 * GetPhysicalDisksListAsync gathers every disk, then GetStatsAsync walks that list, so a failed
 * list step leaves no disks and no stats requests. Each step runs inside HandleExceptionAsync with
 * warning status and its own logger scope. The injected date-time provider is used only to build
 * the stats query window.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Utilities.Logging;

namespace GartaTro.Collector.Nutanix.Collectors.PhysicalDisks
{
    /// <summary>
    /// Produces a PhysicalDisksListResponseV4 that holds the raw disk objects and a dictionary of
    /// per-disk average stats.
    /// </summary>
    public class PhysicalDisksCollectorV4 : CollectorBase<PhysicalDisksListResponseV4>
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        
        public PhysicalDisksCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider)
            : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public override ResourceType ResourceType => NutanixResourceType.PhysicalDisks;

        /// <summary>
        /// The stats step runs, when collectStats is true, after the list step and depends on its
        /// result, so the two awaits cannot be reordered or run in parallel.
        /// </summary>
        public override async Task<PhysicalDisksListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var physicalDisks = await GetPhysicalDisksListAsync(progressParameters, cancellationToken);
            var stats = collectStats ? await GetStatsAsync(physicalDisks, progressParameters, cancellationToken) : new Dictionary<string, JObject>();

            return new PhysicalDisksListResponseV4
            {
                PhysicalDisks = physicalDisks,
                PhysicalDisksStats = stats
            };
        }

        private async Task<List<JObject>> GetPhysicalDisksListAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts empty so that a failure inside the guarded block still returns a non-null,
            // empty list to the stats step.
            var physicalDiskList = new List<JObject>();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + " (V4).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + " (V4)."))
                {
                    ReportProgress(progressParameters);

                    // Only the configured page-count pagination filter is merged in, so the page
                    // size comes from Config.
                    var queryParams = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter);

                    var apiPath = "/api/clustermgmt/v4.1/config/disks";
                    // The paginated call is expected to combine every page into one list; its
                    // count feeds both the debug log and the scope's completed count.
                    physicalDiskList = await ClientFactory.CallApiWithPaginationAsync(apiPath, queryParams, cancellationToken);
                    Logger.Log(LogLevel.Debug, string.Format("{0} returned {1} physical disks.", "/config/disks", physicalDiskList.Count));

                    loggerScope.Completed(physicalDiskList.Count);
                }
            }).ConfigureAwait(false);
            return physicalDiskList;
        }

        private async Task<Dictionary<string, JObject>> GetStatsAsync(List<JObject> physicalDiskList, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Entries are written directly into this captured dictionary, so stats gathered before
            // any exception in the loop are still returned.
            var statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync("Error gathering physical disks stats (V4).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting physical disks stats (V4)."))
                {
                    ReportProgress(progressParameters, " (Stats)");

                    // One query is built before the loop and shared by every disk request, so all
                    // disks are asked about the same time window.
                    var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                    // Requests go one disk at a time, and a disk without an extId is skipped
                    // without a request or a log entry.
                    foreach (var disk in physicalDiskList)
                    {
                        string? extId = disk["extId"]?.ToString();

                        if (string.IsNullOrEmpty(extId)) continue;

                        string path = "/api/clustermgmt/v4.1/stats/disks/" + extId;

                        var response = await ClientFactory.CallApiAsync(path, cancellationToken, queryParams);

                        if (response.IsSuccessStatusCode)
                        {
                            // A body that is not valid JSON makes Parse throw, which ends the loop
                            // for all remaining disks.
                            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            JObject json = JObject.Parse(content);
                            JToken? data = json["data"];

                            // The key is the disk id plus "-AVG", so disk "d1" is stored as
                            // "d1-AVG"; if "data" is missing or not an object, the entry is stored
                            // as null.
                            statsDict[extId + "-AVG"] = data as JObject;
                            Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for physical disk {extId}.");
                        }
                        else
                        {
                            Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for physical disk {extId}. Status: {response.StatusCode}");
                        }
                    }

                    loggerScope.Completed(statsDict.Count);
                }
            }).ConfigureAwait(false);
            return statsDict;
        }

        public override int GetTotalActiveEndpoints()
        {
            // Matches the two ReportProgress calls this collector makes, one for the list and one
            // for the stats.
            return 2; // Physical disks list and stats
        }
    }
}
