/*
 * Collects volume groups through one paginated list call. When stats are requested, three
 * sequential passes follow: average stats for each volume group, then the disk list of each volume
 * group, then average stats for each disk. The disk stats pass must come last because it reads the
 * (volume group, disk) id pairs that the disk pass builds. Each pass runs inside
 * HandleExceptionAsync with a warning status, and a non-success HTTP reply is only logged before
 * the loop moves on. Everything is returned together as raw JSON objects keyed by extId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.VolumeGroups
{
    /// <summary>
    /// The generic argument is the response type that InvokeAsync builds and returns.
    /// </summary>
    public class VolumeGroupsCollectorV4 : CollectorBase<VolumeGroupsListResponseV4>
    {
        /// <summary>
        /// The only consumer is QueryParameterHelper.GetStatsQueryParamsWithSelect, so the stats
        /// query parameters are built from this provider rather than read from the clock here.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        public VolumeGroupsCollectorV4(
            Config config,
            ILogger logger,
            IClientFactory clientFactory,
            IDateTimeProvider dateTimeProvider) : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public override ResourceType ResourceType => NutanixResourceType.VolumeGroups;

        /// <summary>
        /// The list is always fetched. With collectStats false the three stats collections come
        /// back empty rather than null, so callers can read them without null checks.
        /// </summary>
        public override async Task<VolumeGroupsListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            List<JObject> volumeGroups = await GetVolumeGroupsListAsync(progressParameters, cancellationToken);
            
            // These start empty so that the collectStats false branch and any pass that gathers
            // nothing both return empty collections, never null.
            Dictionary<string, JObject> volumeGroupsStats = new Dictionary<string, JObject>();
            Dictionary<string, List<JObject>> volumeGroupDisks = new Dictionary<string, List<JObject>>();
            List<(string VgExtId, string DiskExtId)> allDisks = new List<(string, string)>();
            Dictionary<string, JObject> diskStats = new Dictionary<string, JObject>();

            if (collectStats)
            {
                volumeGroupsStats = await GetVolumeGroupsStatsAsync(volumeGroups, progressParameters, cancellationToken);
                (volumeGroupDisks, allDisks) = await GetVolumeGroupDisksAsync(volumeGroups, progressParameters, cancellationToken);
                // If the disk pass recorded no pairs, this pass makes no calls and returns an
                // empty dictionary.
                diskStats = await GetDiskStatsAsync(allDisks, progressParameters, cancellationToken);
            }

            return new VolumeGroupsListResponseV4
            {
                VolumeGroups = volumeGroups,
                VolumeGroupsStats = volumeGroupsStats,
                VolumeGroupDisks = volumeGroupDisks,
                DiskStats = diskStats
            };
        }

        private async Task<List<JObject>> GetVolumeGroupsListAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> volumeGroupList = new List<JObject>();

            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (V4)."))
                    {
                        // Each pass reports progress with its own suffix, and the list pass uses
                        // an empty one.
                        ReportProgress(progressParameters, "");

                        // The configured pagination filter is merged with no extra parameters.
                        var queryParams = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter, null);
                        // The result replaces the empty default. If the call throws, the empty
                        // list created above is what gets returned.
                        volumeGroupList = await ClientFactory.CallApiWithPaginationAsync("/api/volumes/v4.1/config/volume-groups", queryParams, cancellationToken);
                        Logger.Log(LogLevel.Debug, $"{"/config/volume-groups"} returned {volumeGroupList.Count} volume groups.");
                        loggerScope.Completed(volumeGroupList.Count);
                    }
                }
            ).ConfigureAwait(false);

            return volumeGroupList;
        }

        private async Task<Dictionary<string, JObject>> GetVolumeGroupsStatsAsync(List<JObject> volumeGroupList, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            Dictionary<string, JObject> statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync(
                "Error gathering volume groups stats (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting volume groups stats (V4)."))
                    {
                        ReportProgress(progressParameters, " (Stats)");

                        // One set of stats parameters is built before the loop and reused for
                        // every volume group request.
                        var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                        foreach (var vg in volumeGroupList)
                        {
                            // A volume group without an extId cannot form the stats path, so it is
                            // skipped here, yet it still appears in the returned VolumeGroups
                            // list.
                            var extId = vg["extId"]?.ToString();
                            if (string.IsNullOrEmpty(extId))
                            {
                                continue;
                            }
                            var endpoint = $"/api/volumes/v4.1/stats/volume-groups/{extId}";
                            var response = await ClientFactory.CallApiAsync(endpoint, cancellationToken, queryParams);
                            
                            // A failed status is logged and the loop continues. Only a thrown
                            // exception stops the rest of this pass.
                            if (response.IsSuccessStatusCode)
                            {
                                string stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                JObject result = JObject.Parse(stringResult!);
                                var data = result["data"];
                                // The key is the extId with an AVG suffix, so extId "vg1" becomes
                                // "vg1-AVG". If "data" is missing or not an object, the key is
                                // stored with a null value. A repeated extId overwrites the
                                // earlier entry.
                                statsDict[$"{extId}-AVG"] = data as JObject;
                                Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for volume group {extId}.");
                            }
                            else
                            {
                                Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for volume group {extId}. Status: {response.StatusCode}");
                            }
                        }

                        // The count includes entries stored with null values but not skipped or
                        // failed volume groups.
                        loggerScope.Completed(statsDict.Count);
                    }
                }
            ).ConfigureAwait(false);

            return statsDict;
        }

        /// <summary>
        /// Returns the disks grouped by volume group extId, plus every (volume group, disk) extId
        /// pair for the disk stats pass.
        /// </summary>
        private async Task<(Dictionary<string, List<JObject>> volumeGroupDisks, List<(string VgExtId, string DiskExtId)> allDisks)> GetVolumeGroupDisksAsync(List<JObject> volumeGroupList, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            Dictionary<string, List<JObject>> disksDict = new Dictionary<string, List<JObject>>();
            List<(string VgExtId, string DiskExtId)> diskMappings = new List<(string, string)>();

            await HandleExceptionAsync(
                "Error gathering volume group disks (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting volume group disks (V4)."))
                    {
                        ReportProgress(progressParameters, " (Disks)");
                        
                        foreach (var vg in volumeGroupList)
                        {
                            var vgExtId = vg["extId"]?.ToString();
                            if (string.IsNullOrEmpty(vgExtId))
                            {
                                continue;
                            }
                            // The call fills both collections in place, one volume group at a
                            // time.
                            await ProcessVolumeGroupDisksAsync(vgExtId, disksDict, diskMappings, cancellationToken);
                        }

                        // This counts volume groups that have a stored disk list, not individual
                        // disks.
                        loggerScope.Completed(disksDict.Count);
                    }
                }
            ).ConfigureAwait(false);

            return (disksDict, diskMappings);
        }

        private async Task ProcessVolumeGroupDisksAsync(string vgExtId, Dictionary<string, List<JObject>> disksDict, List<(string VgExtId, string DiskExtId)> diskMappings, CancellationToken cancellationToken)
        {
            // No query parameters are passed and a single call is made, so only the disks in that
            // one response are recorded.
            var endpoint = $"/api/volumes/v4.1" + $"/config/volume-groups/{vgExtId}/disks";
            var response = await ClientFactory.CallApiAsync(endpoint, cancellationToken);
            
            if (!response.IsSuccessStatusCode)
            {
                Logger.Log(LogLevel.Warning, $"Failed to retrieve disks for volume group {vgExtId}. Status: {response.StatusCode}");
                return;
            }

            var stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var result = JObject.Parse(stringResult!);
            var disksArray = result["data"] as JArray;
            
            // If "data" is absent or not an array, nothing is recorded for this volume group and
            // it has no key in disksDict.
            if (disksArray == null)
            {
                return;
            }

            // ToList evaluates the cast here. An element that is not a JSON object makes Cast
            // throw, and the exception leaves the whole disk pass.
            var disksList = disksArray.Cast<JObject>().ToList();
            // The list is stored before the pairs are built, so a volume group with an empty array
            // still gets a key with an empty list.
            disksDict[vgExtId] = disksList;

            BuildDiskMappings(vgExtId, disksList, diskMappings);

            Logger.Log(LogLevel.Debug, $"Successfully retrieved {disksList.Count} disks for volume group {vgExtId}.");
        }

        /// <summary>
        /// Pairs each disk with its volume group because the disk stats path needs both ids. For
        /// example, "vg1" with disks "d1" and "d2" adds ("vg1","d1") and ("vg1","d2"). A disk
        /// without an extId stays in the disk list but gets no pair and therefore no stats.
        /// </summary>
        private static void BuildDiskMappings(string vgExtId, List<JObject> disksList, List<(string VgExtId, string DiskExtId)> diskMappings)
        {
            foreach (var disk in disksList)
            {
                var diskExtId = disk["extId"]?.ToString();
                if (!string.IsNullOrEmpty(diskExtId))
                {
                    diskMappings.Add((vgExtId, diskExtId));
                }
            }
        }

        private async Task<Dictionary<string, JObject>> GetDiskStatsAsync(List<(string VgExtId, string DiskExtId)> diskMappings, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            Dictionary<string, JObject> statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync(
                "Error gathering disk stats (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting disk stats (V4)."))
                    {
                        ReportProgress(progressParameters, " (Disk Stats)");

                        var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                        // One request is made per pair, in order, with the same stats parameters
                        // built above.
                        foreach (var (vgExtId, diskExtId) in diskMappings)
                        {
                            var endpoint = $"/api/volumes/v4.1" + $"/stats/volume-groups/{vgExtId}/disks/{diskExtId}";
                            var response = await ClientFactory.CallApiAsync(endpoint, cancellationToken, queryParams);
                            
                            if (response.IsSuccessStatusCode)
                            {
                                string stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                JObject result = JObject.Parse(stringResult!);
                                var data = result["data"];
                                // The key uses only the disk extId plus the AVG suffix, such as
                                // "d1-AVG". A disk id seen under two volume groups keeps only the
                                // later result, and a missing or non-object "data" is stored as
                                // null.
                                statsDict[$"{diskExtId}-AVG"] = data as JObject;
                                Logger.Log(LogLevel.Debug, $"Successfully retrieved AVG stats for disk {diskExtId}.");
                            }
                            else
                            {
                                Logger.Log(LogLevel.Warning, $"Failed to retrieve AVG stats for disk {diskExtId}. Status: {response.StatusCode}");
                            }
                        }

                        loggerScope.Completed(statsDict.Count);
                    }
                }
            ).ConfigureAwait(false);

            return statsDict;
        }

        /// <summary>
        /// The value 4 matches the four endpoint paths this class calls: volume group list, volume
        /// group stats, volume group disks and disk stats.
        /// </summary>
        public override int GetTotalActiveEndpoints() => 4;
    }
}
