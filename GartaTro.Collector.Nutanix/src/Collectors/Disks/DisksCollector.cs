/*
 * Collects the disk list from a paginated endpoint under the v2 base URI and returns it in a
 * DisksResponse. InvokeAsync calls GetDisksAsync only when the disks endpoint is enabled.
 * GetTotalActiveEndpoints counts that same endpoint, so both agree on how many calls a run makes.
 */
namespace GartaTro.Collector.Nutanix.Collectors.Disks;

using Clients;
using Configurations;
using Constants;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using Utilities;
using Utilities.Logging;
using Utilities.Progress;
using Utilities.Status;

/// <summary>Disks collector.</summary>
/// <seealso cref="CollectorBase{DisksResponse}"/>
public class DisksCollector(Config config, ILogger logger, IClientFactory clientFactory) : CollectorBase<DisksResponse>(config, logger, clientFactory) {
    ///<inheritdoc/>
    public override ResourceType ResourceType => NutanixResourceType.Disks;

    /// <summary>Invokes the async using the given parameters.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="collectStats">True to collect statistics.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task.</returns>
    public override async Task<DisksResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken) {
        // Null marks a disabled endpoint, while an enabled one returns a list that starts out
        // empty.
        var disksInformation = IsEnabled(Endpoints.Disks_GetDisks) ? await GetDisksAsync(progressParameters, cancellationToken) : null;

        return new DisksResponse() { Disks = disksInformation };
    }

    /// <summary>Gets disks information asynchronous.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The disks information asynchronous.</returns>
    async Task<List<JObject>> GetDisksAsync(ProgressParameters progressParameters, CancellationToken cancellationToken) {
        // The empty list keeps the return value non-null if the wrapped call stops before it
        // assigns a result.
        var jObjectResult = new List<JObject>();

        await HandleExceptionAsync($"Error gathering the {ResourceType.Description}.", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description}.");

            ReportProgress(progressParameters);
            // The configured page filter goes into the query parameters, so
            // CallApiWithPaginationAsync can request the disks in pages and return a list of disk
            // objects.
            var prameters = GetQueryParameters(Endpoints.Disks_GetDisks, Config.PageCountPaginationFilter);
            jObjectResult = await ClientFactory.CallApiWithPaginationAsync($"{Endpoints.BaseUriV2}{Endpoints.Disks_GetDisks}", prameters, cancellationToken);
            Logger.Log(LogLevel.Debug, $"{Endpoints.Disks_GetDisks} {JsonConvert.SerializeObject(jObjectResult)}");
            // The logged count is the number of disk objects returned; for example, 12 disks gives
            // Completed(12).
            logger.Completed(jObjectResult.Count);
        }, null).ConfigureAwait(false);

        return jObjectResult;
    }

    /// <summary>The total active endpoints.</summary>
    /// <returns>An int.</returns>
    [ExcludeFromCodeCoverage]
    public override int GetTotalActiveEndpoints() {
        // Returns 1 when the disks endpoint is enabled and 0 otherwise, matching the single call
        // InvokeAsync can make.
        return !IsEnabled(Endpoints.Disks_GetDisks) ? 0 : 1;
    }
}
