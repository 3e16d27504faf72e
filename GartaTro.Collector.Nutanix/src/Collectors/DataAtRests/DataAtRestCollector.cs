/*
 * Collects the data-at-rest encryption settings from one endpoint under the v2 base URI and
 * returns them in a DataAtRestResponse. InvokeAsync calls GetEncryptionAsync only when that
 * endpoint is enabled and leaves Encryption null otherwise. GetTotalActiveEndpoints checks the
 * same switch, so it reports the same 0 or 1 calls for progress totals.
 */
namespace GartaTro.Collector.Nutanix.Collectors.DataAtRests;

using Clients;
using Configurations;
using Constants;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using Utilities;
using Utilities.Extensions;
using Utilities.Logging;
using Utilities.Progress;
using Utilities.Status;

/// <summary>Data at rest collector.</summary>
/// <seealso cref="CollectorBase{DataAtRestResponse}"/>
public class DataAtRestCollector(Config config, ILogger logger, IClientFactory clientFactory) : CollectorBase<DataAtRestResponse>(config, logger, clientFactory) {
    ///<inheritdoc/>
    public override ResourceType ResourceType => NutanixResourceType.DataAtRest;

    /// <summary>Invokes the async using the given parameters.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="collectStats">True to collect statistics.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task.</returns>
    public override async Task<DataAtRestResponse> InvokeAsync(ProgressParameters progressParameters, bool collectStats, CancellationToken cancellationToken) {
        // A disabled endpoint gives null, while an enabled one gives at least the empty JObject
        // set up in GetEncryptionAsync. The two cases stay apart unless the response itself
        // converts to null.
        var encryptionInformation = IsEnabled(Endpoints.DataAtRest_GetEncryption) ? await GetEncryptionAsync(progressParameters, cancellationToken) : null;

        return new DataAtRestResponse() { Encryption = encryptionInformation };
    }

    /// <summary>Gets encryption asynchronous.</summary>
    /// <param name="progressParameters">The progress parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The encryption asynchronous.</returns>
    async Task<JObject> GetEncryptionAsync(ProgressParameters progressParameters, CancellationToken cancellationToken) {
        // Starts as an empty object so the method still returns a non-null value if the wrapped
        // work stops before the assignment below.
        var jObjectResult = new JObject();

        await HandleExceptionAsync($"Error gathering the {ResourceType.Description} (Encryption).", StatusType.Warning, async () => {
            using var logger = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceType.Description} (Encryption).");

            // The suffix is added to this resource type's progress label, so the report names the
            // encryption step.
            ReportProgress(progressParameters, " (Encryption)");
            var prameters = GetQueryParameters(Endpoints.DataAtRest_GetEncryption, null);
            jObjectResult = await ClientFactory.CallApiAsync($"{Endpoints.BaseUriV2}{Endpoints.DataAtRest_GetEncryption}", cancellationToken, prameters).To<JObject>();
            Logger.Log(LogLevel.Debug, $"{Endpoints.DataAtRest_GetEncryption} {string.Join(",", JsonConvert.SerializeObject(jObjectResult))}");
            // Counts one item when the response converted to an object and zero when the
            // conversion gave null.
            logger.Completed(jObjectResult == null ? 0 : 1);
        }, null).ConfigureAwait(false);

        return jObjectResult;
    }

    /// <summary>The total active endpoints.</summary>
    /// <returns>An int.</returns>
    [ExcludeFromCodeCoverage]
    public override int GetTotalActiveEndpoints() {
        // Uses the same IsEnabled check as InvokeAsync: 1 when the encryption endpoint is enabled,
        // otherwise 0.
        return !IsEnabled(Endpoints.DataAtRest_GetEncryption) ? 0 : 1;
    }
}
