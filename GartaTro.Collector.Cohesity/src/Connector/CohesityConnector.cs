/*
 * Talks to a Cohesity cluster's public REST API over HTTPS, with one HttpClient shared across
 * calls. LoginAsync posts the credentials to /accessTokens and stores the returned bearer token in
 * the client's default headers. GetAsync then sends that header on every GET and returns the
 * response body as a stream. Both calls run inside SafeExecutor, which turns failures into
 * ConnectivityException or InvalidCredentialsException. Non-success statuses are logged with their
 * payload, then mapped to a ConnectorException message that SafeExecutor re-wraps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Exceptions;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Cohesity.Connector
{
    public class CohesityConnector : ICohesityConnector
    {
        private readonly string baseUri;
        private readonly ILogger logger;
        private readonly IConfig config;
        private LoginResponse loginResponse;
        private readonly HttpClient httpClient;
        private readonly bool development = true;

        public CohesityConnector(ILogger logger, IConfig config)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(config, nameof(config));
            // Address, user name and password are only checked for null, so empty strings get
            // through. Domain is not checked because login treats it as optional.
            Guard.ArgumentIsNotNull(config.ClusterIp, nameof(config.ClusterIp));
            Guard.ArgumentIsNotNull(config.Username, nameof(config.Username));
            Guard.ArgumentIsNotNull(config.Password, nameof(config.Password));
            this.logger = logger;
            this.config = config;
            baseUri = $"https://{config.ClusterIp}/irisservices/api/v1/public";
            httpClient = new HttpClient(GetClientHandler()) { Timeout = TimeSpan.FromSeconds(config.ConnectionTimeout) };
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// A successful login replaces the client-wide Authorization header. GetAsync calls made
        /// before any login go out without a token.
        /// </summary>
        public async Task LoginAsync(CancellationToken cancellationToken)
        {
            var authorizationUrl = baseUri + "/accessTokens";

            var body = new JObject
            {
                ["UserName"] = config.Username,
                ["Password"] = config.Password
            };

            // A blank or whitespace Domain is left out of the JSON body entirely rather than sent
            // empty.
            if (!string.IsNullOrWhiteSpace(config.Domain))
            {
                body["Domain"] = config.Domain;
            }

            await SafeExecutor(async () =>
            {
                var response = await httpClient.PostAsync(authorizationUrl,
                    new StringContent(body.ToString(), Encoding.UTF8, "application/json"), cancellationToken);

                var resData = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    logger.Log(LogLevel.Error,
                        $"Failed POST {authorizationUrl} with status code {(int) response.StatusCode} - {response.ReasonPhrase} - Response Payload: {resData}");
                    // This check runs before the general mapping, so a 422 during login becomes
                    // the credentials message. On other requests, a 422 gets the generic retry
                    // message instead.
                    if ((int) response.StatusCode == 422)
                    {
                        throw new ConnectorException("Invalid Username or Password.\r\n Update credentials and retry");
                    }
                    
                    ThrowExceptionForErrorStatusCodes(response.StatusCode);
                }

                // The token is set on DefaultRequestHeaders, so it affects every later request
                // made through this client.
                loginResponse = JsonConvert.DeserializeObject<LoginResponse>(resData);
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", loginResponse.AccessToken);

            });
        }

        /// <summary>
        /// The stream is assigned inside the closure and returned after SafeExecutor finishes. If
        /// any error is thrown, the method exits before the return, so callers never see a null
        /// stream from a failed status.
        /// </summary>
        public async Task<Stream> GetAsync(string endpoint, CancellationToken cancellationToken,
            IDictionary<string, string> queryParams = null)
        {
            var builder = new UriBuilder(baseUri + endpoint);
            if (queryParams != null)
            {
                // Without query parameters, the URI is just the base plus the endpoint.
                builder.Query = ParseQueryStringParams(queryParams);
            }

            Stream stream = null;

            await SafeExecutor(async () =>
            {
                var response = await httpClient.GetAsync(builder.Uri.ToString(), cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    var resData = await response.Content.ReadAsStringAsync();
                    logger.Log(LogLevel.Error,
                        $"Failed GET {builder.Uri} with status code {(int) response.StatusCode} - {response.ReasonPhrase} - Response Payload: {resData}");

                    ThrowExceptionForErrorStatusCodes(response.StatusCode);
                }

                // Only reached on a success status, because ThrowExceptionForErrorStatusCodes
                // always throws.
                stream = await response.Content.ReadAsStreamAsync();
            });

            return stream;
        }

        private HttpClientHandler GetClientHandler()
        {
            return new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };
        }

        /// <summary>
        /// HttpUtility's collection URL-encodes keys and values in ToString. For example,
        /// {"maxAlerts":"1000"} becomes maxAlerts=1000, and several pairs are joined with &amp;. A
        /// repeated key assignment overwrites the earlier value.
        /// </summary>
        private string ParseQueryStringParams(IDictionary<string, string> queryParams)
        {
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            
            foreach (var queryParam in queryParams)
            {
                queryString[queryParam.Key] = queryParam.Value;
            }

            return queryString.ToString();
        }

        /// <summary>
        /// Every failure passes through the catches in order. Cancellation, including HttpClient's
        /// timeout, which raises TaskCanceledException, is rethrown unchanged. Two known socket
        /// messages become a connectivity error. Any exception whose message contains the
        /// credentials text becomes InvalidCredentialsException, which covers login 422 and 401/403
        /// everywhere. Everything else, including the other mapped ConnectorExceptions, is
        /// rewrapped as ConnectivityException with the same message.
        /// </summary>
        private static async Task SafeExecutor(Func<Task> func)
        {
            try
            {
                await func.Invoke();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpRequestException ex) when (ex.Message.Contains("A socket operation was attempted to an unreachable network.") ||
                                                  ex.Message.Contains("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond."))
            {
                // The original HttpRequestException is kept as the inner exception.
                throw new ConnectivityException(
                    "The connection failed to your Cohesity environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.",
                    ex);
            }
            catch (Exception ex) when (ex is ConnectorException && ex.Message.Contains("Invalid Username or Password."))
            {
                // Matching on message text ties this catch to the exact wording thrown in
                // LoginAsync and ThrowExceptionForErrorStatusCodes. Changing that wording would
                // route those errors to the catch-all instead.
                throw new InvalidCredentialsException(
                    "The User Name or Password you have entered is incorrect. Please check these details and try again.",
                    ex);
            }
            catch (Exception ex)
            {
                // Preserves the message, so a mapped status text such as the 416 one still reaches
                // the caller.
                throw new ConnectivityException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Every path throws, so callers can treat this as the end of the error branch. For
        /// example, status 429 hits the default case and reads "Status code 429 - TooManyRequests".
        /// </summary>
        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode)
        {
            switch ((int) resStatusCode)
            {
                case 400:
                case 404:
                case 405:
                case 406:
                case 415:
                    throw new ConnectorException(
                        "GartaTro was unable to collect all data from the Cohesity appliance.\r\n Contact GartaTro support");
                case 401:
                case 403:
                    throw new ConnectorException(
                        "Invalid Username or Password.\r\n Update credentials and retry");
                case 416:
                    throw new ConnectorException(
                        "Unable to retrieve data.\r\n Retry the collection, if this does not resolve the issue contact support.");
                case 422:
                case 500:
                case 503:
                    throw new ConnectorException(
                        "An error occurred collecting data from the Cohesity appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
                default:
                    throw new ConnectorException(
                        $"An error (Status code {(int) resStatusCode} - {resStatusCode}) occurred collecting data from the Cohesity appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
            }
        }
    }
}
