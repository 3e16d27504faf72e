/*
 * Collects network records and their address lists from the Prism v2.0 REST API and packages both
 * into a NetworksResponse. InvokeAsync fetches the network list first. Only when that list is
 * non-null and the addresses endpoint is enabled does it extract the network UUIDs and query each
 * network's addresses in parallel. Each step runs inside HandleExceptionAsync with a Warning
 * status and a LoggerScope that records the entity count, and GetTotalActiveEndpoints counts the
 * same two endpoint keys that gate the calls.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.Networks
{
    public class NetworksCollector :
        CollectorBase<NetworksResponse>
    {
        /// <summary>
        /// Supplies the ResourceType.Description text used in every log and error message below.
        /// </summary>
        public override ResourceType ResourceType => NutanixResourceType.Networks;

        public NetworksCollector(
            Config config,
            ILogger logger,
            IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override async Task<NetworksResponse> InvokeAsync(
            ProgressParameters progressParameters,
            bool collectStats,
            CancellationToken cancellationToken)
        {
            // A disabled endpoint yields null Networks rather than an empty list.
            var networks = IsEnabled("/networks") ?
                await GetNetworksAsync(progressParameters, cancellationToken) :
                null;

            // Addresses need the UUIDs from the first call, so this order is required; if
            // /networks is disabled, Addresses is also null even when its own endpoint is enabled.
            var addresses = IsEnabled("/networks/{uuid}/addresses") && networks != null ?
                await GetNetworksAddressesAsync(networks.ExtractUuid(), progressParameters, cancellationToken) :
                null;

            return new NetworksResponse
            {
                Networks = networks,
                Addresses = addresses
            };
        }

        private async Task<List<JObject>> GetNetworksAsync(
            ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            var jObjectResult = new CommonPaginationResult();

            await HandleExceptionAsync(
                "Error gathering the " + ResourceType.Description + ".",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + "."))
                    {
                        ReportProgress(progressParameters, "");
                        // Query parameters are looked up by the same endpoint key that IsEnabled
                        // checks.
                        var queryParams = GetQueryParameters("/networks");
                        jObjectResult = await ClientFactory.CallApiAsync(
                            "/PrismGateway/services/rest/v2.0/networks",
                            cancellationToken,
                            queryParams).To<CommonPaginationResult>();
                        Logger.Log(LogLevel.Debug, "/networks " + string.Join(",", JsonConvert.SerializeObject(jObjectResult)));
                        loggerScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        private async Task<List<JObject>> GetNetworksAddressesAsync(
            List<string> ids,
            ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            // The per-network tasks add results from thread-pool threads at the same time, which
            // the ConcurrentBag allows; a plain List is not safe for concurrent Add.
            var networkAddresses = new ConcurrentBag<CommonPaginationResult>();
            var result = new List<JObject>();

            await HandleExceptionAsync(
                "Error processing the " + ResourceType.Description + " (Addresses).",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Processing " + ResourceType.Description + " (Addresses)."))
                    {
                        ReportProgress(progressParameters, " (Addresses)");
                        var queryParams = GetQueryParameters("/networks/{uuid}/addresses");

                        var taskList = new List<Task>();
                        // One task is started per UUID before any is awaited, so 50 networks give
                        // up to 50 API calls in flight at once.
                        foreach (string id in ids)
                        {
                            taskList.Add(Task.Run(
                                async () =>
                                {
                                    // Each call has its own handler, so one network's failure is
                                    // handled separately from the other networks' calls.
                                    await HandleExceptionAsync(
                                        "Error processing the " + ResourceType.Description + " (Addresses).",
                                        StatusType.Warning,
                                        async () =>
                                        {
                                            var addresses = await ClientFactory.CallApiAsync(
                                                "/PrismGateway/services/rest/v2.0" + "/networks/{uuid}/addresses".Replace("{uuid}", id),
                                                cancellationToken,
                                                queryParams).To<CommonPaginationResult>();

                                            Logger.Log(LogLevel.Debug, $"/networks/{{uuid}}/addresses {addresses}.");
                                            networkAddresses.Add(addresses);
                                        }).ConfigureAwait(false);
                                }
                            , cancellationToken));
                        }
                        // Every per-network call must finish before the bag is read, or results
                        // would be missing from the flattened list.
                        await Task.WhenAll(taskList);
                        // Flattens each response's Entities into one list; ConcurrentBag
                        // enumeration order is not defined, so addresses are not grouped in
                        // network order.
                        result = networkAddresses.SelectMany(x => x.Entities).ToList();
                        loggerScope.Completed(result.Count);
                    }
                }).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Returns 0, 1 or 2, one for each enabled endpoint key, matching the two calls InvokeAsync
        /// can make.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() =>
            (IsEnabled("/networks") ? 1 : 0) +
            (IsEnabled("/networks/{uuid}/addresses") ? 1 : 0);
    }
}
