/*
 * Collects vStores from the Prism v2.0 REST endpoint as raw JSON objects when "/vstores" is
 * enabled in the collector filters. A run makes one progress report and one API call, with query
 * parameters taken from the filter entry. Failures are logged as warnings and not rethrown,
 * leaving the result in its initial state, while cancellation still propagates.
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
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Collectors.VStores
{
  public class VStoresCollector : CollectorBase<VStoresResponse>
  {
    public VStoresCollector(Config config, ILogger logger, IClientFactory clientFactory) : base(config, logger, clientFactory) { }
    public override ResourceType ResourceType => NutanixResourceType.VStores;
    public override async Task<VStoresResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken)
    {
      // A disabled endpoint yields a null VStores list rather than an empty one, and no progress
      // is reported.
      List<JObject> vstores = IsEnabled("/vstores") ? await GetVStoresAsync(progressParameters, cancellationToken) : null;
      return new VStoresResponse { VStores = vstores };
    }

    private async Task<List<JObject>> GetVStoresAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      // Initialised before the call so that a swallowed failure still returns Entities from this
      // default instance.
      var result = new CommonPaginationResult();
      // Warning status means a failed call is logged and the collection run continues.
      await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () =>
      {
        using (var scope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}."))
        {
          // One report per run matches the count of 1 that GetTotalActiveEndpoints gives when
          // enabled.
          ReportProgress(progressParameters);
          var parameters = GetQueryParameters("/vstores");
          result = await ClientFactory.CallApiAsync("/PrismGateway/services/rest/v2.0/vstores", cancellationToken, parameters).To<CommonPaginationResult>();
          // string.Join over a single-element array just yields the serialized result.
          Logger.Log(LogLevel.Debug, $"/vstores {string.Join(",", new[] { JsonConvert.SerializeObject(result) })}");

          scope.Completed(result.Entities.Count);
        }
      }).ConfigureAwait(false);
      return result.Entities;
    }

    /// <summary>
    /// Returns 1 when "/vstores" is enabled and 0 otherwise, matching the number of ReportProgress
    /// calls InvokeAsync makes.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public override int GetTotalActiveEndpoints()
    {
      if (IsEnabled("/vstores"))
        return 1;

      return 0;
    }
  }
}
