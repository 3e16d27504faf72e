/*
 * Collects network definitions from the v2.0 gateway API and then, for each network, its address
 * assignments, returning both in a NetworksResponse. Each endpoint is switched on or off by
 * IsEnabled, and the addresses step runs only when the networks step was enabled and produced a
 * list, because its requests are keyed by the network UUIDs. Address requests run concurrently,
 * one task per network, and their paged results are merged into a single flat list.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Collectors.Networks
{
    public class NetworksCollector : CollectorBase<NetworksResponse>
    {
        public NetworksCollector(Config config, ILogger logger, IClientFactory clientFactory)
            : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.Networks;

        public override async Task<NetworksResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // A disabled endpoint yields null rather than an empty list, so callers can tell
            // skipped data from empty data.
            List<JObject>? networks = IsEnabled("/networks") ? await GetNetworksAsync(progressParameters, cancellationToken) : null;
            // The networks list is reduced to its UUIDs with ExtractUuid, and those UUIDs drive
            // one address request each.
            List<JObject>? networkAddresses = IsEnabled("/networks/{uuid}/addresses") && networks != null ? await GetNetworksAddressesAsync(networks.ExtractUuid(), progressParameters, cancellationToken) : null;

            return new NetworksResponse
            {
                Networks = networks,
                Addresses = networkAddresses
            };
        }

        private async Task<List<JObject>> GetNetworksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Pre-initialised so that the Entities access on return does not meet a null result
            // when the guarded call fails.
            CommonPaginationResult jObjectResult = new CommonPaginationResult();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + ".", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + "."))
                {
                    ReportProgress(progressParameters);

                    var queryParams = GetQueryParameters("/networks");
                    jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/networks", cancellationToken, queryParams).To<CommonPaginationResult>();

                    Logger.Log(LogLevel.Debug, "/networks " + string.Join(",", new string[] { Newtonsoft.Json.JsonConvert.SerializeObject(jObjectResult) }));
                    loggerScope.Completed(jObjectResult.Entities.Count);
                }
            }).ConfigureAwait(false);
            return jObjectResult.Entities;
        }

        private async Task<List<JObject>> GetNetworksAddressesAsync(List<string> ids, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A ConcurrentBag is used because the per-network tasks add to it from thread-pool
            // threads at the same time; it keeps no order, so the merged addresses do not follow
            // the order of the ids.
            var networkAddresses = new ConcurrentBag<CommonPaginationResult>();
            List<JObject> result = new List<JObject>();
            var taskList = new List<Task>();

            await HandleExceptionAsync("Error processing the " + ResourceType.Description + " (Addresses).", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Processing " + ResourceType.Description + " (Addresses)."))
                {
                    ReportProgress(progressParameters, " (Addresses)");

                    // One query is shared by all tasks. The null-forgiving operator used below
                    // only silences the compiler and does no check at runtime.
                    var queryParams = GetQueryParameters("/networks/{uuid}/addresses");

                    foreach (var id in ids)
                    {
                        // Every id gets its own task at once, so a cluster with N networks sends N
                        // address requests at the same time.
                        taskList.Add(Task.Run(async () =>
                        {
                            // Each task has its own guard, so an error for one network is handled
                            // with that task and does not stop the other networks.
                            await HandleExceptionAsync("Error processing the " + ResourceType.Description + " (Addresses).", StatusType.Warning, async () =>
                            {
                                var nonNullQueryParams = queryParams!;
                                // The id replaces the placeholder, so id "n1" calls
                                // "/PrismGateway/services/rest/v2.0/networks/n1/addresses".
                                var info = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0" + "/networks/{uuid}/addresses".Replace("{uuid}", id), cancellationToken, nonNullQueryParams).To<CommonPaginationResult>();

                                Logger.Log(LogLevel.Debug, $"/networks/{{uuid}}/addresses {info}.");
                                networkAddresses.Add(info);
                            }).ConfigureAwait(false);
                        }, cancellationToken));
                    }

                    // All tasks must finish before the bag is read, or the flattened result would
                    // miss addresses still in flight.
                    await Task.WhenAll(taskList);
                    // Each network's paged result is flattened into its entities, so the count
                    // logged next is the total number of addresses.
                    result = networkAddresses.SelectMany(x => x.Entities).ToList();
                    loggerScope.Completed(result.Count);
                }
            }).ConfigureAwait(false);
            return result;
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Counts the same two endpoint keys that InvokeAsync checks with IsEnabled, so
            // progress totals match the steps that can run.
            var enabledEndpoints = 0;

            if (IsEnabled("/networks"))
                enabledEndpoints++;

            if (IsEnabled("/networks/{uuid}/addresses"))
                enabledEndpoints++;

            return enabledEndpoints;
        }
    }
}
