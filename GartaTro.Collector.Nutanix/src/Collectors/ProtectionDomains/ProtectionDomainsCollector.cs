/*
 * Collects protection domains from the v2.0 gateway API; the adaptor's legacy list uses it. Each
 * protection_domains endpoint is gated by its own key and fetched inside HandleExceptionAsync with a
 * Warning status, in the manner of RemoteSitesCollector: lists are read as paginated replies,
 * pending replications as a plain array, the status as one object, and the per-domain stats by
 * domain name when stats are requested.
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

namespace GartaTro.Collector.Nutanix.Collectors.ProtectionDomains
{
    public class ProtectionDomainsCollector : CollectorBase<ProtectionDomainsResponse>
    {
        public ProtectionDomainsCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.ProtectionDomains;

        public override async Task<ProtectionDomainsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var protectionDomains = await GetEntitiesAsync(Endpoints.Protection_GetProtectionDomains, "", progressParameters, cancellationToken);

            return new ProtectionDomainsResponse
            {
                ProtectionDomains = protectionDomains,
                ConsistencyGroups = await GetEntitiesAsync(Endpoints.Protection_GetConsistencyGroups, " (Consistency Groups)", progressParameters, cancellationToken),
                DrSnapshots = await GetEntitiesAsync(Endpoints.Protection_GetDrSnapshots, " (Snapshots)", progressParameters, cancellationToken),
                OobSchedules = await GetEntitiesAsync(Endpoints.Protection_GetOobSchedules, " (Oob Schedules)", progressParameters, cancellationToken),
                PendingActions = await GetEntitiesAsync(Endpoints.Protection_GetPendingActions, " (Pending Actions)", progressParameters, cancellationToken),
                Replications = await GetEntitiesAsync(Endpoints.Protection_GetReplications, " (Replications)", progressParameters, cancellationToken),
                PendingReplications = IsEnabled(Endpoints.Protection_GetPendingReplications)
                    ? await GetAsync(Endpoints.Protection_GetPendingReplications, " (Pending Replications)", r => r.ToJObjectList(), l => l?.Count ?? 0, new List<JObject>(), progressParameters, cancellationToken)
                    : null,
                Status = IsEnabled(Endpoints.Protection_GetStatus)
                    ? await GetAsync(Endpoints.Protection_GetStatus, " (Status)", r => r.To<JObject>(), o => o == null ? 0 : 1, new JObject(), progressParameters, cancellationToken)
                    : null,
                UnprotectedVms = await GetEntitiesAsync(Endpoints.Protection_GetUnprotectedVms, " (Unprotected Vms)", progressParameters, cancellationToken),
                // Stats need the domain names, so they follow the domain list.
                Stats = IsEnabled(Endpoints.Protection_GetStats) && protectionDomains is not null && collectStats
                    ? await GetStatsAsync(protectionDomains, progressParameters, cancellationToken)
                    : null
            };
        }

        /// <summary>
        /// Null when the endpoint is disabled; the reply's entities otherwise (empty after a failure).
        /// </summary>
        private async Task<List<JObject>> GetEntitiesAsync(string endpoint, string detail, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            if (!IsEnabled(endpoint)) return null;

            var result = await GetAsync(endpoint, detail, r => r.To<CommonPaginationResult>(), p => p?.Entities.Count ?? 0, new CommonPaginationResult(), progressParameters, cancellationToken);

            return result?.Entities ?? new List<JObject>();
        }

        private async Task<T> GetAsync<T>(string endpoint, string detail, System.Func<Task<System.Net.Http.HttpResponseMessage>, Task<T>> read, System.Func<T, int> count,
            T result, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}{detail}.", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}{detail}.");

                ReportProgress(progressParameters, detail);

                result = await read(ClientFactory.CallApiAsync(Endpoints.BaseUriV2 + endpoint, cancellationToken, GetQueryParameters(endpoint, null)));

                Logger.Log(LogLevel.Debug, $"{endpoint} {JsonConvert.SerializeObject(result)}");

                loggerScope.Completed(count(result));
            }).ConfigureAwait(false);

            return result;
        }

        private async Task<List<Stats>> GetStatsAsync(List<JObject> protectionDomains, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var stats = new ConcurrentBag<InnerStats>();

            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Processing {ResourceType.Description} (Stats).");

                ReportProgress(progressParameters, " (Stats)");

                var names = protectionDomains
                    .Where(d => !string.IsNullOrEmpty(d.Value<string>("name")))
                    .Select(d => d.Value<string>("name"))
                    .ToList();
                var queryParams = CreateMetricsDictionaries(Endpoints.Protection_GetStats);

                var taskList = new List<Task>();
                foreach (var name in names)
                {
                    foreach (var metric in queryParams)
                    {
                        taskList.Add(Task.Run(async () =>
                        {
                            await HandleExceptionAsync($"Error processing the {ResourceType.Description} (Stats).", StatusType.Warning, async () =>
                            {
                                var statsResponse = await ClientFactory.CallApiAsync(Endpoints.BaseUriV2 + Endpoints.Protection_GetStats.Replace("{name}", name), cancellationToken, metric).To<InnerStats>();
                                statsResponse.OriginName = name;
                                stats.Add(statsResponse);

                                Logger.Log(LogLevel.Debug, $"{Endpoints.Protection_GetStats} {JsonConvert.SerializeObject(statsResponse)}.");
                            }).ConfigureAwait(false);
                        }, cancellationToken));
                    }
                }
                await Task.WhenAll(taskList);

                loggerScope.Completed(stats.Sum(s => s.Stats_Specific_Responses.Count));
            }).ConfigureAwait(false);

            return stats.ToList().ConvertStats().MergeStatsByName();
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints() => new[]
        {
            Endpoints.Protection_GetProtectionDomains, Endpoints.Protection_GetConsistencyGroups, Endpoints.Protection_GetDrSnapshots,
            Endpoints.Protection_GetOobSchedules, Endpoints.Protection_GetPendingActions, Endpoints.Protection_GetReplications,
            Endpoints.Protection_GetPendingReplications, Endpoints.Protection_GetStatus, Endpoints.Protection_GetUnprotectedVms,
            Endpoints.Protection_GetStats
        }.Count(IsEnabled);
    }
}
