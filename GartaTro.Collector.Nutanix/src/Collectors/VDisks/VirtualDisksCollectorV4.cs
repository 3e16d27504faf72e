/*
 * Gathers disk data for VMs that the VM data provider already holds, handling AHV and ESXi
 * separately. For AHV it calls the config endpoint once per VM, stamps each returned disk with its
 * VM id and builds (VM id, disk id) pairs. For ESXi the pairs come from each VM's embedded "disks"
 * array, and no config call is made. When collectStats is set, each pair is sent in turn to the
 * per-disk stats endpoint, and the results are keyed by disk id. Each hypervisor block, VM and
 * disk runs inside its own HandleExceptionAsync with Warning status. A non-success HTTP status is
 * logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Interfaces;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.VDisks
{
    /// <summary>
    /// V4 collector for AHV disk configuration and AHV/ESXi disk stats.
    /// Uses the VM data of IVirtualMachinesDataProvider instead of re-fetching VM data.
    /// </summary>
    public class VirtualDisksCollectorV4 : CollectorBase<VDisksListResponseV4>
    {
        /// <summary>
        /// The same key holds both VM ids and disk ids.
        /// </summary>
        private const string ExtIdFieldName = "extId";

        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Its VM lists are read and never fetched here, so they must be loaded before InvokeAsync
        /// runs.
        /// </summary>
        private readonly IVirtualMachinesDataProvider _vmDataProvider;

        public VirtualDisksCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider, IVirtualMachinesDataProvider vmDataProvider)
            : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
            _vmDataProvider = vmDataProvider;
        }

        public override ResourceType ResourceType => NutanixResourceType.VirtualDisks;

        public override async Task<VDisksListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // Any part that fails or is skipped leaves its property unset.
            var response = new VDisksListResponseV4();

            await HandleExceptionAsync("Error gathering AHV disk data (V4).", StatusType.Warning, async () =>
            {
                // AHV stats use the pairs from the config calls, so a disk whose VM config call
                // failed gets no stats.
                var (disks, diskMappings) = await GetAhvDiskConfigAsync(_vmDataProvider.AhvVirtualMachines, progressParameters, cancellationToken);
                response.AhvDisks = disks;

                if (collectStats)
                {
                    var statsResult = await GetDiskStatsAsync("ahv", diskMappings, progressParameters, cancellationToken);
                    response.AhvDisksStats = statsResult;
                }
            }).ConfigureAwait(false);

            // No ESXi disk config is fetched; this block only collects stats for the pairs
            // embedded in the VM data.
            await HandleExceptionAsync("Error gathering ESXi disk data (V4).", StatusType.Warning, async () =>
            {
                var diskMappings = ExtractDiskMappingsFromVms(_vmDataProvider.EsxiVirtualMachines);

                if (collectStats)
                {
                    var statsResult = await GetDiskStatsAsync("esxi", diskMappings, progressParameters, cancellationToken);
                    response.EsxiDisksStats = statsResult;
                }
            }).ConfigureAwait(false);

            return response;
        }

        #region Private Methods - Disk Config

        private async Task<(List<JObject> AllDisks, List<(string VmExtId, string DiskExtId)> DiskMappings)> GetAhvDiskConfigAsync(
            List<JObject> vms, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var allDisks = new List<JObject>();
            var diskMappings = new List<(string VmExtId, string DiskExtId)>();

            using (var loggerScope = new LoggerScope(Logger, Utilities.Logging.LogLevel.Info, "Collecting AHV disk config (V4)."))
            {
                ReportProgress(progressParameters);

                // VMs are handled one at a time. A VM with no extId is skipped.
                foreach (var vm in vms)
                {
                    var vmExtId = vm[ExtIdFieldName]?.ToString();
                    if (string.IsNullOrEmpty(vmExtId))
                        continue;

                    // Awaited one by one, so the two shared plain lists are never written to at
                    // the same time.
                    await CollectDiskConfigForSingleVmAsync(vmExtId, allDisks, diskMappings, cancellationToken).ConfigureAwait(false);
                }

                loggerScope.Completed(allDisks.Count);
            }

            return (allDisks, diskMappings);
        }

        private async Task CollectDiskConfigForSingleVmAsync(string vmExtId, List<JObject> allDisks, List<(string, string)> diskMappings, CancellationToken cancellationToken)
        {
            await HandleExceptionAsync($"Error gathering disk config for VM {vmExtId}.", StatusType.Warning, async () =>
            {
                // For example, VM id "abc" gives "/api/vmm/v4.1/ahv/config/vms/abc/disks". No
                // query parameters are sent.
                var uri = "/api/vmm/v4.1" + string.Format("/{0}/config/vms/{1}/disks", "ahv", vmExtId);
                var httpResponse = await ClientFactory.CallApiAsync(uri, cancellationToken: cancellationToken);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var content = await httpResponse.Content.ReadAsStringAsync();
                    var parsed = JObject.Parse(content);
                    // If "data" is missing or is not an array, nothing is added and no warning is
                    // logged.
                    var data = parsed["data"] as JArray;
                    if (data != null)
                    {
                        ProcessDiskConfigResponse(data, vmExtId, allDisks, diskMappings);
                        Logger.Log(Utilities.Logging.LogLevel.Debug, $"Successfully retrieved disk config for VM {vmExtId}.");
                    }
                }
                else
                {
                    Logger.Log(Utilities.Logging.LogLevel.Warning,
                        $"Failed to retrieve disk config for VM {vmExtId}. Status: {httpResponse.StatusCode}");
                }
            }).ConfigureAwait(false);
        }

        private static void ProcessDiskConfigResponse(JArray data, string vmExtId, List<JObject> allDisks, List<(string, string)> diskMappings)
        {
            foreach (var item in data)
            {
                if (item is JObject diskObj)
                {
                    // Writes the owning VM id into the parsed disk object, so the flat disk list
                    // keeps its link to the VM.
                    diskObj["vmExtId"] = vmExtId;
                    allDisks.Add(diskObj);

                    // A disk without an extId is still kept in allDisks but gets no pair, so no
                    // stats are requested for it.
                    var diskExtId = diskObj[ExtIdFieldName]?.ToString();
                    if (!string.IsNullOrEmpty(diskExtId))
                        diskMappings.Add((vmExtId, diskExtId));
                }
            }
        }

        private static List<(string VmExtId, string DiskExtId)> ExtractDiskMappingsFromVms(List<JObject> vms)
        {
            var diskMappings = new List<(string VmExtId, string DiskExtId)>();

            foreach (var vm in vms)
            {
                var vmExtId = vm[ExtIdFieldName]?.ToString();
                if (string.IsNullOrEmpty(vmExtId))
                    continue;

                // Skips a VM whose "disks" field is missing, is not an array, or is empty.
                if (!(vm["disks"] is JArray disksArray) || disksArray.Count == 0)
                    continue;

                foreach (var disk in disksArray)
                {
                    var diskExtId = disk[ExtIdFieldName]?.ToString();
                    if (!string.IsNullOrEmpty(diskExtId))
                        diskMappings.Add((vmExtId, diskExtId));
                }
            }

            return diskMappings;
        }

        #endregion

        #region Private Methods - Disk Stats

        private async Task<Dictionary<string, JObject>> GetDiskStatsAsync(string hypervisor,
            List<(string VmExtId, string DiskExtId)> diskMappings,
            ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Keyed by disk extId alone. If two pairs share a disk id, the later reply overwrites
            // the earlier one.
            var statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync($"Error gathering {hypervisor.ToUpper()} disk stats (V4).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, Utilities.Logging.LogLevel.Info, $"Collecting {hypervisor.ToUpper()} disk stats (V4)."))
                {
                    ReportProgress(progressParameters, " (Disk Stats)");

                    // Built once and reused unchanged for every disk request.
                    var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                    // Requests run one after another, not in parallel as in the older collector.
                    foreach (var (vmExtId, diskExtId) in diskMappings)
                    {
                        await CollectStatsForSingleDiskAsync(hypervisor, vmExtId, diskExtId, queryParams, statsDict, cancellationToken).ConfigureAwait(false);
                    }

                    // Counts only the disks whose reply held a "data" object.
                    loggerScope.Completed(statsDict.Count);
                }
            }).ConfigureAwait(false);

            return statsDict;
        }

        private async Task CollectStatsForSingleDiskAsync(string hypervisor, string vmExtId, string diskExtId, Dictionary<string, string> queryParams,
            Dictionary<string, JObject> statsDict, CancellationToken cancellationToken)
        {
            await HandleExceptionAsync($"Error gathering stats for disk {diskExtId}.", StatusType.Warning, async () =>
            {
                // For example, "esxi", "v1" and "d1" give
                // "/api/vmm/v4.1/esxi/stats/vms/v1/disks/d1".
                var uri = "/api/vmm/v4.1" + string.Format("/{0}/stats/vms/{1}/disks/{2}", hypervisor, vmExtId, diskExtId);
                var httpResponse = await ClientFactory.CallApiAsync(uri, cancellationToken, queryParams);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var content = await httpResponse.Content.ReadAsStringAsync();
                    var parsed = JObject.Parse(content);
                    // The stats "data" must be an object. Any other shape is dropped without a log
                    // entry.
                    var statsData = parsed["data"] as JObject;
                    if (statsData != null)
                    {
                        // Assigning through the indexer replaces an existing entry instead of
                        // throwing, as Add would.
                        statsDict[diskExtId] = statsData;
                        Logger.Log(Utilities.Logging.LogLevel.Debug, $"Successfully retrieved stats for disk {diskExtId}.");
                    }
                }
                else
                {
                    Logger.Log(Utilities.Logging.LogLevel.Warning,
                        $"Failed to retrieve stats for disk {diskExtId}. Status: {httpResponse.StatusCode}");
                }
            }).ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Always returns 4, whatever the configuration or collectStats.
        /// </summary>
        public override int GetTotalActiveEndpoints() => 4;
    }
}
