/*
 * Collects volume groups from the /volume_groups endpoint with a single request and has no stats
 * stage. InvokeAsync calls GetVolumeGroupsAsync only when the endpoint is enabled; otherwise the
 * response carries null. The fetch runs inside HandleExceptionAsync with a Warning status and a
 * LoggerScope that logs the entity count. It deserialises the reply into a CommonPaginationResult
 * and returns that object's Entities list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Utilities.Status;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Collectors.VolumeGroups
{
    public class VolumeGroupsCollector : CollectorBase<VolumeGroupsResponse>
    {
        public VolumeGroupsCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory) { }

        public override ResourceType ResourceType => NutanixResourceType.VolumeGroups;

        public override async Task<VolumeGroupsResponse> InvokeAsync(ProgressParameters progressParameters,
                                                                        bool collectStats, CancellationToken cancellationToken)
        {
            // The collectStats flag is not used here because volume groups are collected without
            // stats.
            List<JObject> volumeGroups = IsEnabled("/volume_groups") ? await GetVolumeGroupsAsync(progressParameters, cancellationToken) : null;

            return new VolumeGroupsResponse { VolumeGroups = volumeGroups };
        }

        private async Task<List<JObject>> GetVolumeGroupsAsync(ProgressParameters progressParameters,
                                                                CancellationToken cancellationToken)
        {
            // Created up front so the return below has an object to read Entities from, even if
            // the wrapped call never reassigns it.
            var jObjectResult = new CommonPaginationResult();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    ReportProgress(progressParameters);

                    // No pagination filter is passed, unlike the disk query, and the reply is read
                    // from one call rather than paged.
                    var queryParams = GetQueryParameters("/volume_groups");

                    jObjectResult = await ClientFactory.CallApiAsync(GetApiUrl("/volume_groups"),
                                                                        cancellationToken, queryParams).To<CommonPaginationResult>();

                    Logger.Log(LogLevel.Debug, $"/volume_groups {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");

                    // The completion count is the number of entities in the deserialised reply.
                    loggerScope.Completed(jObjectResult.Entities.Count);
                }
            }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Only one endpoint is involved, so the total is 0 or 1.
            if (!IsEnabled("/volume_groups"))
                return 0;

            return 1;
        }
    }
}
