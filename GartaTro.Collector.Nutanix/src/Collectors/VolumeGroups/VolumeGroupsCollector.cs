/*
 * Fetches volume groups with one v2 REST call when the "/volume_groups" endpoint is enabled, and
 * returns the entities as raw JSON objects in a VolumeGroupsResponse. It makes one progress report
 * and one logged call wrapped by HandleExceptionAsync with a warning status. It also gives an
 * endpoint count of 1 or 0, which feeds MainCollector's progress total.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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

namespace GartaTro.Collector.Nutanix.Collectors.VolumeGroups
{
    public class VolumeGroupsCollector : CollectorBase<VolumeGroupsResponse>
    {
        public VolumeGroupsCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger,
            clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.VolumeGroups;

        public override async Task<VolumeGroupsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats,
            CancellationToken cancellationToken)
        {
            // VolumeGroups stays null when the endpoint is disabled; in that case no call is made
            // and no progress is reported.
            return new VolumeGroupsResponse
            {
                VolumeGroups = IsEnabled("/volume_groups")
                    ? await GetVolumeGroupsAsync(progressParameters, cancellationToken)
                    : null
            };
        }

        private async Task<List<JObject>> GetVolumeGroupsAsync(ProgressParameters progressParameters,
            CancellationToken cancellationToken)
        {
            // Created in advance so the final return has an instance to read if the lambda ends
            // without assigning it.
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + ".", Utilities.Status.StatusType.Warning,
                async () =>
                {
                    using (var loggingScope =
                           new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                    {
                        ReportProgress(progressParameters);

                        // The result is read as a CommonPaginationResult, and its query parameters
                        // come from GetQueryParameters with the same "/volume_groups" key used by
                        // the enabled check.
                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/volume_groups",
                                cancellationToken,
                                GetQueryParameters("/volume_groups"))
                            .To<CommonPaginationResult>();
                        // Logged at Debug level only, because the whole deserialized result,
                        // entities included, is written out as JSON.
                        Logger.Log(LogLevel.Debug,
                            $"/volume_groups {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggingScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            return IsEnabled("/volume_groups") ? 1 : 0;
        }
    }
}
