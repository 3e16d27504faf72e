/*
 * Fetches the cluster's volume snapshot list with a single REST call, but only when the
 * "/snapshots" endpoint is enabled in configuration. The same IsEnabled check controls both
 * InvokeAsync and GetTotalActiveEndpoints. The call is wrapped so that a failure is recorded as a
 * warning and the default result is returned.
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
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;

namespace GartaTro.Collector.Nutanix.Collectors.Snapshots
{
    /// <inheritdoc />
    public class SnapshotsCollector : CollectorBase<SnapshotsResponse>
    {
        /// <inheritdoc />
        public SnapshotsCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        /// <inheritdoc />
        public override ResourceType ResourceType => NutanixResourceType.Snapshots;

        /// <inheritdoc />
        public override async Task<SnapshotsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // When the endpoint is disabled, no request is made and Snapshots is null rather than
            // an empty list.
            var snapshots = IsEnabled("/snapshots") ? await GetSnapshotsAsync(progressParameters, cancellationToken) : null;
            return new SnapshotsResponse { Snapshots = snapshots };
        }

        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetSnapshotsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Returned as is if the call inside the handler fails.
            var jObjectResult = new CommonPaginationResult();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + ".", StatusType.Warning, async () =>
            {
                using (LoggerScope loggerScope = new(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + "."))
                {
                    ReportProgress(progressParameters, "");

                    // Query parameters come from the configuration entry keyed by "/snapshots".
                    var queryParameters = GetQueryParameters("/snapshots");
                    // One request with no paging loop here. The response body is deserialized
                    // straight into the common pagination result.
                    jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/snapshots", cancellationToken, queryParameters).To<CommonPaginationResult>();
                    // Logs the whole serialized result at debug level. string.Join over a single
                    // string returns that string unchanged.
                    Logger.Log(LogLevel.Debug, "/snapshots " + string.Join(",", JsonConvert.SerializeObject(jObjectResult)));

                    loggerScope.Completed(jObjectResult.Entities.Count);
                }
            }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Gives 1 or 0 from the same enabled check InvokeAsync uses.
            return IsEnabled("/snapshots") ? 1 : 0;
        }
    }
}
