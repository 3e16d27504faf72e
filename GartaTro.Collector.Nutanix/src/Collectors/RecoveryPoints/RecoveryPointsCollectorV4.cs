/*
 * Fetches recovery points from the v4.1 data-protection API in one paginated call and wraps them
 * in a RecoveryPointsListResponseV4. Unlike the v2.0 collectors, it has no endpoint switch:
 * InvokeAsync always calls the API, and the collector always reports one active endpoint. Errors
 * are handled with a Warning status. The list starts empty, so a failure yields zero recovery
 * points rather than null.
 */
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Collectors.RecoveryPoints
{
    public class RecoveryPointsCollectorV4 : CollectorBase<RecoveryPointsListResponseV4>
    {
        public RecoveryPointsCollectorV4(
            Config config,
            ILogger logger,
            IClientFactory clientFactory
        ) : base(
            config,
            logger,
            clientFactory
        )
        { }

        public override ResourceType ResourceType => NutanixResourceType.RecoveryPoints;

        /// <summary>
        /// collectStats is not used here because there is no stats step.
        /// </summary>
        public override async Task<RecoveryPointsListResponseV4> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var recoveryPointsResponse = await GetRecoveryPointsListAsync(progressParameters, cancellationToken);

            return new RecoveryPointsListResponseV4
            {
                RecoveryPoints = recoveryPointsResponse,
            };
        }

        private async Task<List<JObject>> GetRecoveryPointsListAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            List<JObject> recoveryPointList = [];
            
            await HandleExceptionAsync(
                $"Error gathering the {ResourceType.Description} (V4).",
                StatusType.Warning,
                async () =>
                {
                    using (var _ = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (V4)."))
                    {
                        ReportProgress(progressParameters, "");

                        // Extra parameters are null, so the request starts from the configured
                        // page-count pagination filter alone.
                        var queryParameters = QueryParameterHelper.MergeQueryParameters(Config.PageCountPaginationFilter, null);

                        // Paging is left to CallApiWithPaginationAsync, which starts from the
                        // filter parameters above and returns the items as one list.
                        recoveryPointList = await ClientFactory.CallApiWithPaginationAsync(
                            "/api/dataprotection/v4.1/config/recovery-points",
                            queryParameters,
                            cancellationToken,
                            true
                        );

                        // Only the item count is logged here, not the full payload as in the v2.0
                        // collectors.
                        Logger.Log(LogLevel.Debug, $"{"/config/recovery-points"} returned {recoveryPointList.Count} recovery points.");

                        _.Completed(recoveryPointList.Count);
                    }
                })
                .ConfigureAwait(false);

            return recoveryPointList;
        }

        /// <summary>
        /// Fixed at 1 to match InvokeAsync, which always makes its single call.
        /// </summary>
        public override int GetTotalActiveEndpoints() => 1;
    }
}
