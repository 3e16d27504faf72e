/*
 * Collects virtual machine inventory from the v4.1 VMM REST API, first for AHV and then for ESXi,
 * and can also fetch usage statistics for each machine. InvokeAsync runs the same per-hypervisor
 * pipeline twice: it pages through the config endpoint for the machine list, then, if stats are
 * requested, calls the stats endpoint once per machine. Each stage runs inside
 * HandleExceptionAsync with a warning status and its own message, and each stage starts from an
 * empty collection, so a stage that stops early still hands back a list or dictionary. The two
 * lists are cached in fields after a run, so the public list properties can serve them to other
 * consumers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Interfaces;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.VirtualMachines
{
    /// <summary>
    /// Collects Virtual Machines data from the Nutanix v4.1 API.
    /// This collector gathers details about VMs from both AHV and ESXi hypervisors,
    /// and optionally retrieves usage statistics for each VM.
    /// </summary>
    public class VirtualMachinesCollectorV4
        : CollectorBase<VirtualMachinesListResponseV4>, IVirtualMachinesDataProvider
    {
        /// <summary>
        /// Used only to build the stats query parameters.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Both lists stay null until InvokeAsync completes. While they are null, the public
        /// properties return a new empty list on every read, so items added to that list are not
        /// kept.
        /// </summary>
        private List<JObject> _ahvVirtualMachines;
        private List<JObject> _esxiVirtualMachines;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachinesCollectorV4"/> class.
        /// </summary>
        public VirtualMachinesCollectorV4(Config config, ILogger logger, IClientFactory clientFactory, IDateTimeProvider dateTimeProvider)
            : base(config, logger, clientFactory)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Gets the resource type, which is VirtualMachines.
        /// </summary>
        public override ResourceType ResourceType => NutanixResourceType.VirtualMachines;

        /// <summary>
        /// Gets the collected AHV VM list.
        /// </summary>
        public List<JObject> AhvVirtualMachines => _ahvVirtualMachines ?? new List<JObject>();

        /// <summary>
        /// Gets the collected ESXi VM list.
        /// </summary>
        public List<JObject> EsxiVirtualMachines => _esxiVirtualMachines ?? new List<JObject>();

        /// <summary>
        /// Executes the collection of Virtual Machines data from Nutanix v4.1 API.
        /// </summary>
        public override async Task<VirtualMachinesListResponseV4> InvokeAsync(
            ProgressParameters progressParameters,
            bool collectStats,
            CancellationToken cancellationToken)
        {
            var response = new VirtualMachinesListResponseV4();

            // Collect AHV
            var (ahvList, ahvStatsDict) = await CollectVirtualMachinesForHypervisorAsync("ahv", progressParameters, collectStats, cancellationToken);
            response.AhvVirtualMachines = ahvList;
            response.AhvVirtualMachinesStats = ahvStatsDict;

            // Collect ESXi
            var (esxiList, esxiStatsDict) = await CollectVirtualMachinesForHypervisorAsync("esxi", progressParameters, collectStats, cancellationToken);
            response.EsxiVirtualMachines = esxiList;
            response.EsxiVirtualMachinesStats = esxiStatsDict;

            // Caching happens only after both hypervisors finish. A later run replaces the earlier
            // lists entirely.
            _ahvVirtualMachines = response.AhvVirtualMachines;
            _esxiVirtualMachines = response.EsxiVirtualMachines;

            return response;
        }

        /// <summary>
        /// Collects VMs and optionally stats for a specific hypervisor.
        /// </summary>
        private async Task<(List<JObject>, Dictionary<string, JObject>)> CollectVirtualMachinesForHypervisorAsync(
            string hypervisor,
            ProgressParameters progressParameters,
            bool collectStats,
            CancellationToken cancellationToken)
        {
            // 1) Gather the list of VMs
            var vms = await GetVirtualMachinesListAsync(hypervisor, progressParameters, cancellationToken);

            // 2) If collectStats is true, retrieve stats; otherwise skip
            var statsDict = new Dictionary<string, JObject>();
            // When stats are off, the result is still an empty dictionary rather than null.
            // Callers can therefore look up keys without a null check.
            if (collectStats)
            {
                statsDict = await GetStatsAsync(hypervisor, vms, progressParameters, cancellationToken);
            }

            return (vms, statsDict);
        }

        /// <summary>
        /// Retrieves the list of Virtual Machines.
        /// </summary>
        private async Task<List<JObject>> GetVirtualMachinesListAsync(
            string hypervisor,
            ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            // This empty list stays the result whenever the delegate does not reach the API
            // assignment below.
            var vmsList = new List<JObject>();

            await HandleExceptionAsync(
                $"Error gathering {hypervisor.ToUpper()} VMs (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {hypervisor.ToUpper()} VMs (V4)."))
                    {
                        ReportProgress(progressParameters, "");

                        // Merge page count
                        var queryParams = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter, null);
                        // For "esxi", this gives "/api/vmm/v4.1/esxi/config/vms".
                        var endpoint = "/api/vmm/v4.1" + $"/{hypervisor}/config/vms";

                        vmsList = await ClientFactory.CallApiWithPaginationAsync(endpoint, queryParams, cancellationToken, true);

                        Logger.Log(LogLevel.Debug, $"{endpoint} returned {vmsList.Count} VMs.");
                        // Reports the number of machines returned for this hypervisor.
                        loggerScope.Completed(vmsList.Count);
                    }
                }).ConfigureAwait(false);

            return vmsList;
        }

        /// <summary>
        /// Retrieves stats for each VM in the provided list.
        /// </summary>
        private async Task<Dictionary<string, JObject>> GetStatsAsync(
            string hypervisor,
            List<JObject> vms,
            ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            var statsDict = new Dictionary<string, JObject>();

            await HandleExceptionAsync(
                $"Error gathering {hypervisor.ToUpper()} VM stats (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {hypervisor.ToUpper()} VM stats (V4)."))
                    {
                        ReportProgress(progressParameters, " (Stats)");

                        // The parameters are built once, before the loop, so every machine's
                        // request uses the same parameter dictionary.
                        var queryParams = QueryParameterHelper.GetStatsQueryParamsWithSelect(_dateTimeProvider);

                        foreach (var vmObj in vms)
                        {
                            // Machines without an "extId" are skipped, so they never appear in the
                            // stats dictionary.
                            var extId = vmObj["extId"]?.ToString();
                            if (string.IsNullOrEmpty(extId))
                                continue;

                            // Requests run one at a time, each awaited before the next. Each
                            // machine's call has its own error wrapper and message naming that
                            // machine.
                            await CollectStatsForSingleVmAsync(hypervisor, extId, queryParams, statsDict, cancellationToken)
                                .ConfigureAwait(false);
                        }

                        // This count covers only machines whose stats were stored. It can be lower
                        // than the number of machines listed, because of skipped IDs, failed calls
                        // or missing data.
                        loggerScope.Completed(statsDict.Count);
                    }
                }).ConfigureAwait(false);

            return statsDict;
        }

        /// <summary>
        /// Fetches stats for one machine and adds them to the shared dictionary only when the call
        /// succeeds and the body has a "data" object.
        /// </summary>
        private async Task CollectStatsForSingleVmAsync(
            string hypervisor,
            string extId,
            Dictionary<string, string> queryParams,
            Dictionary<string, JObject> statsDict,
            CancellationToken cancellationToken)
        {
            await HandleExceptionAsync(
                $"Error gathering stats for VM {extId}.",
                StatusType.Warning,
                async () =>
                {
                    // Build endpoint for VM statistics
                    var endpoint = BuildVmStatsEndpoint(hypervisor, extId);

                    // Make the API call with query params
                    var response = await ClientFactory.CallApiAsync(endpoint, cancellationToken, queryParams);

                    // A non-success status logs a warning and leaves no entry for this machine.
                    if (response.IsSuccessStatusCode)
                    {
                        var statsObj = await ParseVmStatsResponse(response, extId);
                        if (statsObj != null)
                        {
                            // The indexer is used rather than Add, so a repeated extId overwrites
                            // the earlier entry instead of throwing.
                            statsDict[extId] = statsObj;
                        }
                    }
                    else
                    {
                        Logger.Log(LogLevel.Warning, $"Failed to retrieve stats for VM {extId}. Status: {response.StatusCode}");
                    }
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// For example, "ahv" plus an extId gives "/api/vmm/v4.1/ahv/stats/vms/" followed by that
        /// extId.
        /// </summary>
        private static string BuildVmStatsEndpoint(string hypervisor, string extId) =>
            "/api/vmm/v4.1" + $"/{hypervisor}/stats/vms/{extId}";

        private async Task<JObject> ParseVmStatsResponse(HttpResponseMessage response, string extId)
        {
            var contentString = await response.Content.ReadAsStringAsync();
            // The body must be a JSON object, or parsing throws inside the caller's error wrapper.
            var parsed = JObject.Parse(contentString);

            // Only the "data" member is kept. If it is missing or is not an object, for example an
            // array, the method returns null and nothing is stored.
            if (parsed["data"] is JObject dataObj)
            {
                Logger.Log(LogLevel.Debug, $"Successfully retrieved stats for VM {extId}.");
                return dataObj;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the total number of active endpoints
        /// that this collector will query if it were run.
        /// </summary>
        public override Int32 GetTotalActiveEndpoints()
        {
            // Always returns four, whether or not stats collection is requested.
            return 4; // 1) config ahv vms, 2) config esxi vms, 3) stats ahv vms, 4) stats esxi vms
        }
    }
}
