/*
 * Talks to a Rubrik cluster over HTTPS through one HttpClient whose default headers carry the
 * authorization state. The constructor sets a Basic header from the configured user name and
 * password. LoginAsync posts to the session endpoint and swaps that header for a Bearer token;
 * GetAsync and GetWithPaginationAsync then send requests with whatever header is current;
 * LogoutAsync deletes the session and clears the header. Each request runs inside SafeExecutor,
 * which maps failures to ConnectivityException or InvalidCredentialsException, and non-success
 * status codes are first logged and turned into ConnectorException messages.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Exceptions;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GartaTro.Collector.Rubrik
{
    public class RubrikConnector : IRubrikConnector
    {
        private readonly ILogger logger;
        private readonly IConfig config;
        /// <summary>
        /// Set by LoginAsync from the session response. Its Token becomes the Bearer header.
        /// </summary>
        private LoginResponse loginResponse;
        private readonly HttpClient httpClient;

        private readonly bool development = true;

        public RubrikConnector(ILogger logger, IConfig config)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(config, nameof(config));
            // Guard rejects only null, so an empty cluster address, user name or password still
            // passes.
            Guard.ArgumentIsNotNull(config.ClusterIp, nameof(config.ClusterIp));
            Guard.ArgumentIsNotNull(config.Username, nameof(config.Username));
            Guard.ArgumentIsNotNull(config.Password, nameof(config.Password));

            this.logger = logger;
            this.config = config;

            // Create client
            // Note this client has to be used throughout the whole process because we need to keep the login session alive using cookies of the response
            httpClient = new HttpClient(GetClientHandler())
            {
                Timeout = System.TimeSpan.FromSeconds(config.ConnectionTimeout)
            };
            // The client built above times out each request after ConnectionTimeout seconds. A
            // timeout surfaces as TaskCanceledException, which SafeExecutor rethrows unwrapped
            // because it is an OperationCanceledException.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The Basic credential is the Base64 of user:password, and it stays on every request
            // until LoginAsync replaces it.
            var byteArray = Encoding.ASCII.GetBytes($"{config.Username}:{config.Password}");
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
        }

        public async Task LoginAsync(CancellationToken cancellationToken)
        {
            string authorizationUrl = $"https://{config.ClusterIp}/api/v1/session";

            await SafeExecutor(async () =>
            {
                // An empty body is posted, because the credentials travel in the Basic header set
                // by the constructor.
                HttpResponseMessage response = (await httpClient.PostAsync(authorizationUrl, new StringContent(String.Empty), cancellationToken));

                var responsePayload = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    logger.Log(LogLevel.Error, "Failed POST " + authorizationUrl + " with status code " + (int)response.StatusCode + " - " + response.ReasonPhrase + " - " + $"Response Payload: {responsePayload}");
                    // 422 is checked before the general mapping because its message text is what
                    // SafeExecutor matches to raise InvalidCredentialsException.
                    // ThrowExceptionForErrorStatusCodes would instead give the generic collection
                    // error, which would end as ConnectivityException.
                    if ((int)response.StatusCode == 422)
                    {
                        throw new ConnectorException($"Error UnprocessableEntity: 'Unprocessable Entity' on {authorizationUrl}");
                    }
                    ThrowExceptionForErrorStatusCodes(response.StatusCode);
                }

                // Reached only on success, since every failure path above throws. From here on,
                // requests carry the token instead of the Basic credentials.
                loginResponse = JsonConvert.DeserializeObject<LoginResponse>(responsePayload);
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", loginResponse.Token);
            });
        }

        public async Task LogoutAsync(CancellationToken cancellationToken)
        {
            string logoutUrl = $"https://{config.ClusterIp}/api/v1/session/me";

            await SafeExecutor(async () =>
            {
                var response = (await httpClient.DeleteAsync(logoutUrl, cancellationToken));
                if (!response.IsSuccessStatusCode)
                {
                    var responsePayload = await response.Content.ReadAsStringAsync();
                    logger.Log(LogLevel.Error, "Failed DELETE " + logoutUrl + " with status code " + (int)response.StatusCode + " - " + response.ReasonPhrase + " - " + $"Response Payload: {responsePayload}");
                    ThrowExceptionForErrorStatusCodes(response.StatusCode);
                }

                // Cleared only after a successful DELETE, so a failed logout leaves the Bearer
                // header in place. Requests sent after this carry no Authorization header.
                httpClient.DefaultRequestHeaders.Authorization = null;
            });
        }

        public async Task<HttpResponseMessage> GetAsync(string endpoint, CancellationToken cancellationToken, string basePath = "/api/v1", IDictionary<string, string> queryParams = null)
        {
            var uriBuilder = new UriBuilder(GetBaseUri(basePath) + endpoint);

            if (queryParams != null)
            {
                // The query is replaced as a whole by the encoded dictionary; for example, offset
                // 0 and limit 50 give offset=0&limit=50.
                uriBuilder.Query = ParseQueryStringParams(queryParams);
            }

            HttpResponseMessage response = null;

            await SafeExecutor(async () =>
            {
                // The response is returned only when its status is a success, and the caller
                // receives it undisposed with its content still readable.
                response = (await httpClient.GetAsync(uriBuilder.Uri.ToString(), cancellationToken));
                if (!response.IsSuccessStatusCode)
                {
                    var responsePayload = await response.Content.ReadAsStringAsync();
                    logger.Log(LogLevel.Error, "Failed GET " + uriBuilder.Uri + " with status code " + (int)response.StatusCode + " - " + response.ReasonPhrase + " - " + $"Response Payload: {responsePayload}");
                    ThrowExceptionForErrorStatusCodes(response.StatusCode);
                }
            });

            return response;
        }

        public async Task<List<HttpResponseMessage>> GetWithPaginationAsync(string endpoint, CancellationToken cancellationToken, string basePath = "/api/v1", IDictionary<string, string> queryParams = null)
        {
            var responseList = new List<HttpResponseMessage>();

            string url = GetBaseUri(basePath) + endpoint;

            // queryParams must be non-null and hold an offset and a limit that parse as integers.
            // This check runs outside SafeExecutor, so its exceptions reach the caller unmapped.
            var checkedParams = CheckQueryParams(url, queryParams);
            bool hasMore;

            do
            {
                // The same dictionary is passed on every pass, so the offset written below is what
                // the next request sends.
                var response = await GetAsync(endpoint, cancellationToken, basePath, queryParams);
                responseList.Add(response);

                // Each page body must be a JSON object with a boolean hasMore. The content is read
                // here and again later by ToPaginatedResponse, which works because HttpClient
                // buffers the body by default.
                hasMore = JObject.Parse(await response.Content.ReadAsStringAsync()).SelectToken("hasMore").Value<bool>();

                // The offset advances by the limit after every page. With offset 0 and limit 100,
                // the requests send 0, then 100, then 200, and after those three pages the
                // caller's dictionary is left holding 300.
                checkedParams[0] += checkedParams[1];
                queryParams["offset"] = checkedParams[0].ToString();
            } while (hasMore);

            return responseList;
        }

        #region HttpClient

        /// <summary>
        /// Manual means no client certificate is picked automatically, and none is added here, so
        /// none is sent.
        /// </summary>
        private HttpClientHandler GetClientHandler()
        {
            return new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };
        }

        private string GetBaseUri(string version = "/api/v1")
        {
            return $"https://{config.ClusterIp}{version}";
        }

        private int[] CheckQueryParams(string webApiUrl, IDictionary<string, string> queryParams)
        {
            // A value such as abc fails TryParse and raises the ArgumentException. A missing key
            // fails earlier, in the dictionary indexer.
            if (!Int32.TryParse(queryParams["offset"], out int offset) || !Int32.TryParse(queryParams["limit"], out int limit))
            {
                throw new ArgumentException($"Pagination parameters offset and limit should be defined for endpoint {webApiUrl}");
            }

            return new int[] { offset, limit };
        }

        private string ParseQueryStringParams(IDictionary<string, string> queryParams)
        {
            // The collection from ParseQueryString URL-encodes keys and values when turned into
            // text and joins the pairs with &.
            var queryString = HttpUtility.ParseQueryString(string.Empty);

            foreach (var param in queryParams)
            {
                queryString[param.Key] = param.Value;
            }

            return queryString.ToString();
        }

        /// <summary>
        /// Catch order matters. Cancellation passes through untouched, two socket messages become a
        /// friendly ConnectivityException, and credential failures become
        /// InvalidCredentialsException. Anything else, including ConnectorException for other
        /// status codes, becomes ConnectivityException with the original message.
        /// </summary>
        private static async Task SafeExecutor(Func<Task> func)
        {
            try
            {
                await func();
            }
            catch (OperationCanceledException)
            {
                // global scope will handle this exception accordingly
                throw;
            }
            catch (HttpRequestException ex) when (ex.Message.Contains($"A socket operation was attempted to an unreachable network.") || ex.Message.Contains($"A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond."))
            {
                // The match is on exact message text, so any other wording falls through to the
                // last catch and keeps its own message.
                throw new ConnectivityException($"The connection failed to your Rubrik environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.", ex);
            }
            catch (Exception ex) when (ex.Message.Contains($"Error UnprocessableEntity: 'Unprocessable Entity' on ") || (ex is ConnectorException && ex.Message.Contains("Invalid Username or Password.")))
            {
                // A message containing this UnprocessableEntity text, or a 401/403 status, is
                // reported as bad credentials rather than a generic failure.
                throw new InvalidCredentialsException("The User Name or Password you have entered is incorrect. Please check these details and try again.", ex);
            }
            catch (Exception ex)
            {
                // For example, a 500 raises ConnectorException with the retry message, and the
                // caller sees it as ConnectivityException with that same text.
                throw new ConnectivityException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Always throws, and callers reach it only with a non-success status.
        /// </summary>
        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode)
        {
            switch ((int)resStatusCode)
            {
                case 400:
                case 404:
                case 405:
                case 406:
                case 415:
                    throw new ConnectorException("GartaTro was unable to collect all data from the Rubrik appliance." + "\r\n" +
                   " Contact GartaTro support");
                // This message text is what SafeExecutor matches to report invalid credentials.
                case 401:
                case 403:
                    throw new ConnectorException("Invalid Username or Password." + "\r\n" + " Update credentials and retry");
                case 416:
                    throw new ConnectorException("Unable to retrieve data." + "\r\n" + " Retry the collection, if this does not resolve the issue contact support.");
                case 422:
                case 500:
                case 503:
                    throw new ConnectorException("An error occurred collecting data from the Rubrik appliance." + "\r\n" +
                   " Retry the collection." + "\r\n" +
                   " If this does not resolve the issue contact support.");
                // Codes not listed name themselves; for example, 409 gives Status code 409 -
                // Conflict.
                default:
                    throw new ConnectorException($"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the Rubrik appliance." + "\r\n" +
                   " Retry the collection." + "\r\n" +
                   " If this does not resolve the issue contact support.");

            }
        }
        #endregion
    }
}
