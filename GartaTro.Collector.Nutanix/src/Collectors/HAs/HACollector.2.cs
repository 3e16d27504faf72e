/*
 * Gathers high-availability information as one JSON object from an endpoint under the NutanixAgent
 * API prefix and returns it in an HAResponse. A single endpoint switch decides whether InvokeAsync
 * fetches anything. The same switch sets the 0 or 1 that GetTotalActiveEndpoints reports.
 */
namespace GartaTro.Collector.Nutanix.Collectors.HAs;

using Clients;
using Configurations;
using Models;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using Utilities;
using Utilities.Extensions;
using Utilities.Logging;
using Utilities.Progress;
using Utilities.Status;


/// <summary>HA collector.</summary>
/// <seealso cref="CollectorBase{HAResponse}"/>
public class HACollector(Config config, ILogger logger, IClientFactory clientFactory) : CollectorBase<HAResponse>(config, logger, clientFactory) {
    ///<inheritdoc/>
    public override ResourceType ResourceType => NutanixResourceType.HA;

    /// <summary>Invokes the async using the given parameters.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="collectStats">True to collect statistics.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task.</returns>
    public override async Task<HAResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken) {
        // A disabled endpoint leaves Information null instead of holding an empty object.
        var haInformation = IsEnabled(Endpoints.HAEndpoint) ? await GetHAInformationAsync(progressParameters, cancellationToken) : null;

        return new HAResponse() { Information = haInformation };
    }

    /// <summary>Gets ha information asynchronous.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The ha information asynchronous.</returns>
    async Task<JObject> GetHAInformationAsync(ProgressParameters progressParameters, CancellationToken cancellationToken) {
        // The empty default is returned if the wrapped work stops before the assignment, so
        // callers get an object rather than null.
        var jObjectResult = new JObject();

        await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

            ReportProgress(progressParameters);
            // No page filter is passed, because this endpoint is read as one object rather than a
            // paged list.
            var prameters = GetQueryParameters(Endpoints.HAEndpoint, null);
            // This path is prefixed with NutanixAgent.API, not the v2 base URI that the disks and
            // data-at-rest collectors use.
            jObjectResult = await ClientFactory.CallApiAsync($"{NutanixAgent.API}{Endpoints.HAEndpoint}", cancellationToken, prameters).To<JObject>();
            Logger.Log(LogLevel.Debug, $"{Endpoints.HAEndpoint} {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
            // Counts one item for a converted object and zero when the conversion gave null.
            logger.Completed(jObjectResult == null ? 0 : 1);
        }, null).ConfigureAwait(false);

        return jObjectResult;
    }

    /// <summary>The total active endpoints.</summary>
    /// <returns>An int.</returns>
    [ExcludeFromCodeCoverage]
    public override int GetTotalActiveEndpoints() {
        // Returns 1 when the HA endpoint is enabled and 0 otherwise.
        return !IsEnabled(Endpoints.HAEndpoint) ? 0 : 1;
    }
}
