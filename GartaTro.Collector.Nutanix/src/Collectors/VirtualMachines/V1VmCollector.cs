/*
 * Gathers virtual machine data from the Prism v1 REST API in three stages. The first stage fetches
 * the paginated VM list, and the UUIDs extracted from it drive per-VM requests for stats and for
 * attached vdisks. Each stage runs only when its endpoint path is enabled, and stats also require
 * collectStats. The per-VM requests run concurrently through Task.Run and are collected in
 * ConcurrentBags. Each request is wrapped in its own HandleExceptionAsync with Warning status. The
 * three results are returned together, and any stage that was skipped comes back as null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Status = GartaTro.Collector.Nutanix.Utilities.Status;

namespace GartaTro.Collector.Nutanix.Collectors.VirtualMachines
{
    public class V1VmCollector : CollectorBase<V1VmResponse>
    {
        public V1VmCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.HypervVms;

        public override async Task<V1VmResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            List<Stats> virtualMachinesStats = null;
            List<JObject> attachedDisks = null;

            // When the VM listing is disabled, the per-VM stages never run, so Stats and
            // AttachedDisks stay null even if their own endpoints are enabled.
            var virtualMachinesInformation = IsEnabled("/vms") ? await GetVirtualMachinesAsync(progressParameters, cancellationToken) : null;
            if (virtualMachinesInformation is not null)
            {
                var Uuids = Utilities.Extensions.ListExtensions.ExtractUuid(virtualMachinesInformation);

                // The non-short-circuit & still evaluates IsEnabled when collectStats is false,
                // but stats are fetched only when both are true.
                virtualMachinesStats = IsEnabled("/vms/{uuid}/stats") & collectStats ? await GetStatsAsync(Uuids, progressParameters, cancellationToken) : null;
                attachedDisks = IsEnabled("/vms/{uuid}/vdisks") ? await GetAttachedDisksAsync(Uuids, progressParameters, cancellationToken) : null;
            }

            return new V1VmResponse { VirtualMachines = virtualMachinesInformation, Stats = virtualMachinesStats, AttachedDisks = attachedDisks };
        }

        private async Task<List<JObject>> GetVirtualMachinesAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // The list starts empty, so the method returns an empty list rather than null if the
            // wrapped body never reaches the assignment.
            var vms = new List<JObject>();
            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", Status.StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

                ReportProgress(progressParameters, string.Empty);

                var queryParams = GetQueryParameters("/vms", Config.OffsetLengthPaginationFilter);
                vms = await ClientFactory.CallApiWithPaginationAsync("/PrismGateway/services/rest/v1/vms", queryParams, cancellationToken, false);

                // Serializes the entire VM list into one debug entry, so the size of this entry
                // grows with the number of VMs.
                Logger.Log(LogLevel.Debug, $"/vms {string.Join(",", new[] { JsonConvert.SerializeObject(vms) })}");

                loggerScope.Completed(vms.Count);
            }).ConfigureAwait(false);

            return vms;
        }

        private async Task<List<Stats>> GetStatsAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var stats = new ConcurrentBag<InnerStats>();
            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", Status.StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats).");

                ReportProgress(progressParameters, " (Stats)");

                // Each entry is a separate query-parameter set, and each one becomes its own
                // request per VM. For example, 10 VMs and 3 metric sets produce 30 concurrent
                // tasks.
                var queryParams = CreateMetricsDictionaries("/vms/{uuid}/stats");

                await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", Status.StatusType.Warning, async () =>
                {
                    foreach (var id in ids)
                    {
                        foreach (var metric in queryParams)
                        {
                            taskList.Add(Task.Run(async () =>
                            {
                                await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", Status.StatusType.Warning, async () =>
                                {
                                    // The path is built by putting the VM id into the template.
                                    // OriginUuid is stamped because the response is tied to a VM
                                    // only through this field, and the merge step groups by it.
                                    var innerStat = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v1" + "/vms/{uuid}/stats".Replace("{uuid}", id), cancellationToken, metric).To<InnerStats>();

                                    innerStat.OriginUuid = id;

                                    stats.Add(innerStat);

                                    Logger.Log(LogLevel.Debug, $"/vms/{{uuid}}/stats {JsonConvert.SerializeObject(innerStat)}.");

                                }).ConfigureAwait(false);

                            }, cancellationToken));
                        }
                    }
                    // All tasks are awaited before the scope completes, so stats is fully
                    // populated before it is counted and converted.
                    await Task.WhenAll(taskList);

                }).ConfigureAwait(false);

                // The completion count is the total number of stat responses across all VMs and
                // metrics, not the number of VMs.
                loggerScope.Completed(stats.Sum(s => s.StatsSpecificResponses.Count));

            }).ConfigureAwait(false);

            // Several InnerStats share the same OriginUuid, one per metric set. They are converted
            // and then merged by UUID so the result holds combined stats per VM.
            return stats.ToList().ConvertStats().MergeStatsByUUid();
        }

        private async Task<List<JObject>> GetAttachedDisksAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var attachedDisks = new ConcurrentBag<JObject>();
            var taskList = new List<Task>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Attached Disks).", Status.StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Attached Disks).");

                ReportProgress(progressParameters, " (Attached Disks)");

                // One parameter set is built once and reused for every VM's vdisk request, so
                // there is one task per VM.
                var queryParams = GetQueryParameters("/vms/{uuid}/vdisks");
                foreach (var id in ids)
                {
                    taskList.Add(Task.Run(async () =>
                    {

                        await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Attached Disks).", Status.StatusType.Warning, async () =>
                        {
                            var innerAttachedDisks = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v1" + "/vms/{uuid}/vdisks".Replace("{uuid}", id), cancellationToken, queryParams).To<List<JObject>>();

                            Logger.Log(LogLevel.Debug, $"/vms/{{uuid}}/vdisks {JsonConvert.SerializeObject(innerAttachedDisks)}.");

                            // Disks from all VMs are flattened into one bag without being tagged
                            // with their VM id. Because tasks finish concurrently, the order in
                            // the returned list is not deterministic.
                            foreach (var innerAttachedDisk in innerAttachedDisks)
                            {
                                attachedDisks.Add(innerAttachedDisk);
                            }

                        }).ConfigureAwait(false);

                    }, cancellationToken));
                }

                await Task.WhenAll(taskList);

                // Counts individual disks, not VMs.
                loggerScope.Completed(attachedDisks.Count);

            }).ConfigureAwait(false);

            return attachedDisks.ToList();
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() => 0 + (IsEnabled("/vms") ? 1 : 0) + (IsEnabled("/vms/{uuid}/stats") ? 1 : 0) + (IsEnabled("/vms/{uuid}/vdisks") ? 1 : 0);
    }
}
