/*
 * Sends authenticated GET requests over HTTPS and walks paginated list endpoints. CallApiAsync
 * builds the full URI from the stored address and port, attaches basic authentication and a JSON
 * Accept header, and turns every failure into a ConnectivityException. CallApiWithPaginationAsync
 * first validates the starting pagination values. It then calls CallApiAsync repeatedly, advancing
 * a page number or an offset in the caller's dictionary, until the number of collected entities
 * reaches the grand total read from the first response or a page comes back empty. A single
 * HttpClient built in the constructor serves all calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace GartaTro.Collector.Nutanix.Clients
{
    [ExcludeFromCodeCoverage]
    public class ClientFactory : IClientFactory
    {
        private readonly Credentials _credentials;
        /// <summary>
        /// Created once per factory with a ten-minute timeout and reused for every request; its
        /// handler comes from CredentialManager with ProviderType.V2.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        public ClientFactory(Credentials credentials, ILogger logger)
        {
            Guard.ArgumentIsNotNull(credentials, nameof(credentials));

            _credentials = credentials;

            // Use CredentialManager to set up the HttpClientHandler
            var credentialManager = new CredentialManager(_credentials, ProviderType.V2);
            _httpClient = new HttpClient(credentialManager.GetClientHandler())
            {
                Timeout = TimeSpan.FromMinutes(10.0)
            };

            _logger = logger;
        }

        public async Task<HttpResponseMessage> CallApiAsync(string webApiUrl, CancellationToken cancellationToken, Dictionary<string, string> queryParams = null)
        {
            try
            {
                var uriBuilder = new UriBuilder($"{"https://" + _credentials.PrismHost + ":" + _credentials.Port}" + webApiUrl);
                // The user name and password are joined with a colon, ASCII-encoded and then
                // Base64-encoded into the basic authentication value, and this is rebuilt on every
                // call.
                var authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes(_credentials.Username + ":" + _credentials.Password));

                if (queryParams != null)
                {
                    // Replaces the whole query part; without queryParams the URI carries no query.
                    uriBuilder.Query = ParseQueryStringParams(queryParams);
                }

                var response = await _httpClient.ThreadSafeCallAsync(uriBuilder.Uri, HttpMethod.Get, headers =>
                {
                    headers.Authorization = new AuthenticationHeaderValue("Basic", authHeader);
                    headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }, cancellationToken);

                // A non-success status throws here, so callers only ever receive successful
                // responses.
                if (!response.IsSuccessStatusCode)
                {
                    var resultBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.Dispose();

                    throw new ConnectivityException($"Error {(int)response.StatusCode}: '{response.ReasonPhrase}' " +
                                                    $"on '{response.RequestMessage.RequestUri}' --- Full response content: {resultBody}");
                }

                return response;
            }
            catch (Exception ex)
            {
                // Catches everything raised above, including the status exception and
                // cancellation, and rethrows it as a new ConnectivityException whose message
                // embeds the original exception's text.
                _logger.Log(LogLevel.Info, $"Calling API for {webApiUrl} was not successful, failed with exception {ex}.");

                throw new ConnectivityException(
                    $"Calling API for {webApiUrl} was not successful, failed with exception {ex}.");
            }
        }

        /// <summary>
        /// Changes queryParams in place by overwriting the page or offset key each round, so
        /// afterwards the caller's dictionary holds the position after the last page.
        /// </summary>
        public async Task<List<JObject>> CallApiWithPaginationAsync(string webApiUrl, Dictionary<string, string> queryParams, CancellationToken cancellationToken, bool usePageCountPagination = true)
        {
            var responseList = new List<JObject>();
            var totalEntities = 0;
            var hasGrandTotal = false;
            var lastPageCount = 0;
            var apiCallTimer = Stopwatch.StartNew();

            // Throws ArgumentException before any request if the start or size key is missing or
            // is not an integer; index 0 holds the start and index 1 the size.
            var checkedParams = CheckPaginationQueryParams(webApiUrl, queryParams, usePageCountPagination);

            do
            {
                var response = await CallApiAsync(webApiUrl, cancellationToken, queryParams);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.Dispose();

                    // Only the first response sets the total; totals on later pages are ignored.
                    if (!hasGrandTotal)
                    {
                        totalEntities = GetGrandTotal(result);
                        hasGrandTotal = true;
                    }

                    var entities = GetEntities(result);
                    lastPageCount = entities.Count;
                    responseList.AddRange(entities);

                    if (usePageCountPagination)
                    {
                        // Page mode steps by one. With count 100, a starting page of 1 and a total
                        // of 250, pages 1, 2 and 3 are fetched and the loop stops at 250 entities.
                        checkedParams[0] += 1;
                        queryParams["page"] = checkedParams[0].ToString();
                    }
                    else
                    {
                        // Offset mode steps by the page size: with offset 0 and length 100,
                        // offsets 0, 100 and 200 are requested in turn.
                        checkedParams[0] += checkedParams[1];
                        queryParams["offset"] = checkedParams[0].ToString();
                    }
                }
                else
                {
                    var resultBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.Dispose();

                    throw new ConnectivityException($"Error {(int)response.StatusCode}: '{response.ReasonPhrase}' " +
                                                    $"on '{response.RequestMessage.RequestUri}' --- Full response content: {resultBody}");
                }
            } while (lastPageCount > 0 && responseList.Count < totalEntities);

            _logger.Log(LogLevel.Info, $"Calling API for {webApiUrl} took {apiCallTimer.Elapsed.TotalSeconds:F3} seconds");

            return responseList;
        }

        private string ParseQueryStringParams(Dictionary<string, string> queryParams)
        {
            // Parsing an empty string gives a collection whose ToString emits URL-encoded
            // key=value pairs joined by &.
            var qs = HttpUtility.ParseQueryString(string.Empty);
        
            foreach (var kvp in queryParams)
            {
                qs[kvp.Key] = kvp.Value;
            }

            return qs.ToString();
        }

        private int[] CheckPaginationQueryParams(string webApiUrl, Dictionary<string, string> queryParams, bool usePageCountPagination)
        {
            int[] result;

            if (usePageCountPagination)
            {
                result = GetValidatedPaginationParameters(queryParams, webApiUrl, "page", "count");
            }
            else
            {
                result = GetValidatedPaginationParameters(queryParams, webApiUrl, "offset", "length");
            }

            return result;
        }

        /// <summary>
        /// Returns the parsed values of param1 and param2 in that order; for example, page=1 and
        /// count=100 give [1, 100].
        /// </summary>
        private int[] GetValidatedPaginationParameters(Dictionary<string, string> queryParams, string webApiUrl, string param1,
            string param2)
        {
            if (!queryParams.ContainsKey(param1) || !queryParams.ContainsKey(param2))
            {
                throw new ArgumentException($"Pagination parameters '{param1}' and/or '{param2}' missing for endpoint {webApiUrl}");
            }

            if (!int.TryParse(queryParams[param1], out var page) ||
                !int.TryParse(queryParams[param2], out var pageSize))
            {
                throw new ArgumentException($"Pagination parameters '{param1}' and/or '{param2}' with wrong values for endpoint {webApiUrl}");
            }

            return new[] { page, pageSize };
        }

        private int GetGrandTotal(string result)
        {
            try
            {
                // Reads metadata.grand_total_entities; if metadata or that token is missing, the
                // throw falls through to the camel-case grandTotalEntities, and a failure there
                // propagates to the caller.
                return (int)JObject.Parse(result).SelectToken("metadata").SelectToken("grand_total_entities");
            }
            catch (Exception)
            {
                return (int)JObject.Parse(result).SelectToken("metadata").SelectToken("grandTotalEntities");
            }
        }

        private List<JObject> GetEntities(string result)
        {
            // Deserializes the page into CommonPaginationResult and returns its Entities list to
            // be appended.
            var response = JsonConvert.DeserializeObject<CommonPaginationResult>(result);

            return response.Entities;
        }
    }

}
