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
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.Snapshots
{
    /// <summary>
    /// Collects the snapshots namespace through a single paginated call. The collectStats flag has
    /// no effect here.
    /// </summary>
    public class SnapshotsCollector : CollectorBase<SnapshotsResponse>
    {
        /// <summary>
        ///     Constructs a new SnapshotsCollector object.
        /// </summary>
        /// <param name="config">The Nutanix configuration for this collector.</param>
        /// <param name="logger">The logger object used for this collector.</param>
        /// <param name="clientFactory">The factory used to generate http clients.</param>
        public SnapshotsCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        /// <summary>
        ///     Gets the resource type handled by this collector.
        /// </summary>
        public override ResourceType ResourceType => NutanixResourceType.Snapshots;

        /// <summary>
        ///     Performs the defined collector logic.
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="collectStats">Indicates whether statistics should be collected.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The response from the collector.</returns>
        public override async Task<SnapshotsResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // When "/snapshots" is disabled, Snapshots is null and no request is made.
            List<JObject> snapshotsInformation = IsEnabled("/snapshots") ? await GetSnapshotsAsync(progressParameters, cancellationToken) : null;

            return new SnapshotsResponse
            {
                Snapshots = snapshotsInformation,
            };
        }

        /// <summary>
        ///     Retrieves the snapshots information (snapshots namespace).
        /// </summary>
        /// <param name="progressParameters">The parameters that handle progress event processing for this collector.</param>
        /// <param name="cancellationToken">The token used to support async task cancellation.</param>
        /// <returns>The snapshots namespace (snapshots).</returns>
        private async Task<List<JObject>> GetSnapshotsAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // A default result is created up front so the return below still has an object to read
            // if the call fails and HandleExceptionAsync records only a warning.
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description}.",
                StatusType.Warning,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                    {
                        // Progress is reported once, before the call. This matches the single
                        // endpoint counted in GetTotalActiveEndpoints.
                        ReportProgress(progressParameters);

                        var queryParameters = GetQueryParameters("/snapshots");

                        jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/snapshots", cancellationToken, queryParameters).To<CommonPaginationResult>();

                        Logger.Log(LogLevel.Debug, $"/snapshots {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                        loggerScope.Completed(jObjectResult.Entities.Count);
                    }
                }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        /// <summary>
        ///     Gets the total number of calls (endpoints) made when invoking this collector.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Keep this in step with InvokeAsync: each enabled path adds one endpoint and one
            // ReportProgress call.
            return IsEnabled("/snapshots") ? 1 : 0;
        }
    }
}
