/*
 * Sends authenticated GET requests to the v4 API and pages through list results using the $page
 * and $limit query keys. CallApiAsync works like ClientFactory's: it builds an HTTPS URI from the
 * stored address and port, adds basic authentication and a JSON Accept header, and wraps every
 * failure in a ConnectivityException. CallApiWithPaginationAsync writes the current page into the
 * caller's dictionary before each call. It stops once the collected entities reach
 * metadata.totalAvailableResults from the first response, or at an empty page. The HttpClient is
 * either built here or supplied by the caller.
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
    public class ClientFactoryV4 : IClientFactory
    {
        private readonly Credentials _credentials;
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        public ClientFactoryV4(Credentials credentials, ILogger logger)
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

        /// <summary>
        /// Uses the given HttpClient with its own handler and timeout as they are; both it and the
        /// credentials must be non-null.
        /// </summary>
        public ClientFactoryV4(Credentials credentials, ILogger logger, HttpClient httpClient)
        {
            Guard.ArgumentIsNotNull(credentials, nameof(credentials));
            Guard.ArgumentIsNotNull(httpClient, nameof(httpClient));

            _credentials = credentials;
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task<HttpResponseMessage> CallApiAsync(string webApiUrl, CancellationToken cancellationToken, Dictionary<string, string> queryParams = null)
        {
            try
            {
                var uriBuilder = new UriBuilder($"{"https://" + _credentials.PrismHost + ":" + _credentials.Port}" + webApiUrl);
                var authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes(_credentials.Username + ":" + _credentials.Password));

                if (queryParams != null)
                {
                    uriBuilder.Query = ParseQueryStringParams(queryParams);
                }

                var response = await _httpClient.ThreadSafeCallAsync(uriBuilder.Uri, HttpMethod.Get, headers =>
                {
                    headers.Authorization = new AuthenticationHeaderValue("Basic", authHeader);
                    headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }, cancellationToken);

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
                // Every failure, including the non-success status thrown above and cancellation,
                // is rethrown as a new ConnectivityException that carries the original exception's
                // text.
                _logger.Log(LogLevel.Info, $"Calling V4 API for {webApiUrl} was not successful, failed with exception {ex}.");

                throw new ConnectivityException(
                    $"Calling V4 API for {webApiUrl} was not successful, failed with exception {ex}.");
            }
        }

        /// <summary>
        /// usePageCountPagination is never read here, so paging always uses $page and $limit.
        /// queryParams must be non-null because it is both read and written.
        /// </summary>
        public async Task<List<JObject>> CallApiWithPaginationAsync(string webApiUrl, Dictionary<string, string> queryParams, CancellationToken cancellationToken, bool usePageCountPagination = true)
        {
            var responseList = new List<JObject>();
            var totalEntities = 0;
            var hasGrandTotal = false;
            var apiCallTimer = Stopwatch.StartNew();

            // Extract current page and limit from query params
            var page = 0;
            // These defaults, start page 0 and 25 results per page, apply when a key is absent or
            // is not an integer.
            var limit = 25;

            if (queryParams.ContainsKey("$page") && int.TryParse(queryParams["$page"], out var parsedPage))
            {
                page = parsedPage;
            }

            if (queryParams.ContainsKey("$limit") && int.TryParse(queryParams["$limit"], out var parsedLimit))
            {
                limit = parsedLimit;
            }

            do
            {
                // Set current page and limit in query parameters
                queryParams["$page"] = page.ToString();
                // Both keys are written before every call, so afterwards the caller's dictionary
                // holds the last requested page and the limit.
                queryParams["$limit"] = limit.ToString();

                using var response = await CallApiAsync(webApiUrl, cancellationToken, queryParams);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!hasGrandTotal)
                    {
                        // Only the first response sets the total.
                        totalEntities = GetGrandTotalV4(result);
                        hasGrandTotal = true;
                    }

                    // With a total of 60 and a limit of 25, pages 0, 1 and 2 add 25, 25 and 10
                    // entities, and the loop ends at 60.
                    var entities = GetEntitiesV4(result);

                    if (entities.Count == 0)
                    {
                        break;
                    }

                    responseList.AddRange(entities);

                    // Increment page for next iteration
                    page++;
                }
                else
                {
                    var resultBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new ConnectivityException($"Error {(int)response.StatusCode}: '{response.ReasonPhrase}' " +
                                                    $"on '{response.RequestMessage.RequestUri}' --- Full response content: {resultBody}");
                }
            } while (totalEntities > responseList.Count);

            _logger.Log(LogLevel.Info, $"Calling V4 API for {webApiUrl} took {apiCallTimer.Elapsed.TotalSeconds:F3} seconds");

            return responseList;
        }

        private static string ParseQueryStringParams(Dictionary<string, string> queryParams)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);

            foreach (var kvp in queryParams)
            {
                qs[kvp.Key] = kvp.Value;
            }

            return qs.ToString();
        }

        private static int GetGrandTotalV4(string result)
        {
            // Reads only metadata.totalAvailableResults; if metadata or that value is missing, the
            // lookup or the cast throws out of the pagination loop.
            return (int)JObject.Parse(result).SelectToken("metadata").SelectToken("totalAvailableResults");
        }

        private static List<JObject> GetEntitiesV4(string result)
        {
            var response = JsonConvert.DeserializeObject<CommonPaginationResultV4>(result);

            // An empty body or a missing data array gives an empty list, which ends the paging
            // loop.
            return response?.Data ?? new List<JObject>();
        }
    }
}
