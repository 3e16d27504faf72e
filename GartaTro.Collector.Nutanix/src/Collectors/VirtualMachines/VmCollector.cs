/*
 * Collects virtual machines from the v2.0 gateway API; the adaptor's legacy list uses it. It lists
 * the VMs, then, per VM, their stats (when stats are requested), their attached disks and their
 * snapshots, each step gated by its endpoint key and run inside HandleExceptionAsync with a Warning
 * status, in the manner of V1VmCollector.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Constants;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.VirtualMachines
{
    public class VmCollector : CollectorBase<VmResponse>
    {
        public VmCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.VirtualMachines;

        public override async Task<VmResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            List<Stats> stats = null;
            List<JObject> attachedDisks = null;
            List<JObject> snapshots = null;

            var virtualMachines = IsEnabled(Endpoints.VirtualMachines_GetVirtualMachines) ? await GetVirtualMachinesAsync(progressParameters, cancellationToken) : null;
            if (virtualMachines is not null)
            {
                var uuids = virtualMachines.ExtractUuid();

                stats = IsEnabled(Endpoints.VirtualMachines_GetVirtualMachineStats) && collectStats ? await GetStatsAsync(uuids, progressParameters, cancellationToken) : null;
                attachedDisks = IsEnabled(Endpoints.VirtualMachines_GetAttachedDisks) ? await GetPerVmListAsync(Endpoints.VirtualMachines_GetAttachedDisks, " (Attached Disks)", uuids, progressParameters, cancellationToken) : null;
                snapshots = IsEnabled(Endpoints.VirtualMachines_GetSnapshots) ? await GetPerVmListAsync(Endpoints.VirtualMachines_GetSnapshots, " (Snapshots)", uuids, progressParameters, cancellationToken) : null;
            }

            return new VmResponse { VirtualMachines = virtualMachines, Stats = stats, AttachedDisks = attachedDisks, Snapshots = snapshots };
        }

        private async Task<List<JObject>> GetVirtualMachinesAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var vms = new List<JObject>();
            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

                ReportProgress(progressParameters, string.Empty);

                var queryParams = GetQueryParameters(Endpoints.VirtualMachines_GetVirtualMachines, Config.OffsetLengthPaginationFilter);
                vms = await ClientFactory.CallApiWithPaginationAsync(Endpoints.BaseUriV2 + Endpoints.VirtualMachines_GetVirtualMachines, queryParams, cancellationToken, false);

                Logger.Log(LogLevel.Debug, $"{Endpoints.VirtualMachines_GetVirtualMachines} {JsonConvert.SerializeObject(vms)}");

                loggerScope.Completed(vms.Count);
            }).ConfigureAwait(false);

            return vms;
        }

        private async Task<List<Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var stats = new ConcurrentBag<InnerStats>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats).");

                ReportProgress(progressParameters, " (Stats)");

                var queryParams = CreateMetricsDictionaries(Endpoints.VirtualMachines_GetVirtualMachineStats);
                var taskList = new List<Task>();
                foreach (var id in ids)
                {
                    foreach (var metric in queryParams)
                    {
                        taskList.Add(Task.Run(async () =>
                        {
                            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                            {
                                var innerStat = await ClientFactory.CallApiAsync(Endpoints.BaseUriV2 + Endpoints.VirtualMachines_GetVirtualMachineStats.Replace("{uuid}", id), cancellationToken, metric).To<InnerStats>();
                                innerStat.OriginUuid = id;
                                stats.Add(innerStat);

                                Logger.Log(LogLevel.Debug, $"{Endpoints.VirtualMachines_GetVirtualMachineStats} {JsonConvert.SerializeObject(innerStat)}.");
                            }).ConfigureAwait(false);
                        }, cancellationToken));
                    }
                }
                await Task.WhenAll(taskList);

                loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
            }).ConfigureAwait(false);

            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }

        /// <summary>
        /// One call per VM to a "{uuid}" endpoint answering with a JSON array; the arrays of all VMs
        /// are flattened into one list.
        /// </summary>
        private async Task<List<JObject>> GetPerVmListAsync(string endpoint, string detail, List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var results = new ConcurrentBag<JObject>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description}{detail}.", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description}{detail}.");

                ReportProgress(progressParameters, detail);

                var queryParams = GetQueryParameters(endpoint);
                var taskList = ids.Select(id => Task.Run(async () =>
                {
                    await HandleExceptionAsync($"Error processing the {ResourceType.Description}{detail}.", StatusType.Warning, async () =>
                    {
                        var items = await ClientFactory.CallApiAsync(Endpoints.BaseUriV2 + endpoint.Replace("{uuid}", id), cancellationToken, queryParams).ToJObjectList();

                        Logger.Log(LogLevel.Debug, $"{endpoint} {JsonConvert.SerializeObject(items)}.");

                        items?.ForEach(results.Add);
                    }).ConfigureAwait(false);
                }, cancellationToken)).ToList();

                await Task.WhenAll(taskList);

                loggerScope.Completed(results.Count);
            }).ConfigureAwait(false);

            return results.ToList();
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() => (IsEnabled(Endpoints.VirtualMachines_GetVirtualMachines) ? 1 : 0)
            + (IsEnabled(Endpoints.VirtualMachines_GetVirtualMachineStats) ? 1 : 0)
            + (IsEnabled(Endpoints.VirtualMachines_GetAttachedDisks) ? 1 : 0)
            + (IsEnabled(Endpoints.VirtualMachines_GetSnapshots) ? 1 : 0);
    }
}
