/*
 * Fetches the vStore list with one v2 REST call, but only when the "/vstores" endpoint is enabled,
 * and returns the entities as raw JSON objects. The same enabled check sets the endpoint count
 * used for the progress total. The call runs inside HandleExceptionAsync with a warning status.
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


namespace GartaTro.Collector.Nutanix.Collectors.VStores
{
    public class VStoresCollector : CollectorBase<VStoresResponse>
    {
        public VStoresCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceType ResourceType => NutanixResourceType.VStores;

        public override async Task<VStoresResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
        {
            // A disabled endpoint leaves VStores null, so consumers can tell it apart from a
            // collected list.
            return new VStoresResponse
            {
                VStores = IsEnabled("/vstores") ? await GetVStoresAsync(progressParameters, cancellationToken) : null
            };
        }

        private async Task<List<JObject>> GetVStoresAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Starts as a fresh instance so the return below still has an object to read if the
            // lambda ends without assigning the call's result.
            var jObjectResult = new CommonPaginationResult();
            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + ".", Utilities.Status.StatusType.Warning, async () =>
            {
                using (var loggingScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
                {
                    // Makes one progress report per call, matching the 1 that
                    // GetTotalActiveEndpoints adds to the total.
                    ReportProgress(progressParameters);

                    jObjectResult = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/vstores", cancellationToken,
                            GetQueryParameters("/vstores"))
                        .To<CommonPaginationResult>();
                    Logger.Log(LogLevel.Debug, $"/vstores {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
                    // Gives the number of entities collected to the logging scope before the scope
                    // is disposed.
                    loggingScope.Completed(jObjectResult.Entities.Count);
                }
            }).ConfigureAwait(false);

            return jObjectResult.Entities;
        }

        [ExcludeFromCodeCoverage]
        public override int GetTotalActiveEndpoints()
        {
            return IsEnabled("/vstores") ? 1 : 0;
        }
    }
}
