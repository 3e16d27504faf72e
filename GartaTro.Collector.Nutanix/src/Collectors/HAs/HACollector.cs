/*
 * Fetches the high-availability settings from the v2.0 API as a single JSON object when the "/ha"
 * endpoint is enabled, under the shared Warning-level exception handling and logging scope. The
 * result is returned as HAResponse.Information, which is null when the endpoint is disabled.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using GartaTro.Collector.Nutanix.Utilities.Progress;
using GartaTro.Collector.Nutanix.Utilities.Status;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Clients;


namespace GartaTro.Collector.Nutanix.Collectors.HAs
{
    public class HACollector : CollectorBase<HAResponse>
    {
        public HACollector(Config config, ILogger logger, IClientFactory clientFactory)
            : base(config, logger, clientFactory) { }

        public override ResourceType ResourceType => NutanixResourceType.HA;

        public override async Task<HAResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            var information = IsEnabled("/ha") ? await GetHAInformationAsync(progressParameters, cancellationToken) : null;

            return new HAResponse
            {
                Information = information
            };
        }
        private async Task<JObject?> GetHAInformationAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as an empty object, so if the delegate never assigns, the caller receives an
            // empty JObject rather than null.
            JObject jObjectResult = new JObject();

            await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    ReportProgress(progressParameters, "");
                    var queryParams = GetQueryParameters("/ha");
                    // The conversion target is nullable, so the assignment can replace the empty
                    // default with null.
                    jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/ha", cancellationToken, queryParams).To<Newtonsoft.Json.Linq.JObject?>();
                    Logger.Log(LogLevel.Debug, $"/ha {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");

                    // Reports 1 item when an object was obtained and 0 when the conversion
                    // produced null.
                    loggerScope.Completed(jObjectResult != null ? 1 : 0);
                }
            }).ConfigureAwait(false);

            return jObjectResult;

        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            // Returns 1 when "/ha" is enabled, otherwise 0, matching the single call InvokeAsync
            // can make.
            return (IsEnabled("/ha") ? 1 : 0);

        }
    }
}
