/*
 * Wraps one HttpClient that sends Basic-authenticated GET and POST requests to a PowerStore
 * appliance's REST API and hands back the response body as a stream in a
 * PowerStoreConnectorPagesResult. The constructor builds every piece of shared state: the base and
 * API URLs, a cookie container, certificate validation, the request timeout and the Authorization
 * header. Both request methods report two progress steps and turn HTTP errors into
 * PowerStoreConnectorException through ThrowExceptionForErrorStatusCodes. They also turn timeouts
 * into TimeoutException and wrap any other failure. After Dispose, both request methods throw
 * InvalidOperationException.
 */
using GartaTro.AssetType.PowerStore.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.PowerStore.Helper
{
    [ExcludeFromCodeCoverage]
    public class PowerStoreConnector : IPowerStoreConnector, IDisposable
    {
        private readonly string _baseUrl;
        private readonly string _apiUrl;
        private readonly ITrace _trace;
        /// <summary>
        /// The handler and RemoveCookies use this same container, so cookies set by responses can
        /// be expired here before a POST.
        /// </summary>
        private readonly CookieContainer _cookieContainer;
        private readonly HttpClient _httpClient;
        private bool _disposed;

        public PowerStoreConnector(ITrace logger, PowerStoreConfig config)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));

            // A zero timeout falls back to 1200 seconds. The value is written back into the
            // caller's config object, so the caller will see 1200 afterwards.
            if (config.RequestTimeoutSeconds == 0)
            {
                config.RequestTimeoutSeconds = 1200; // 20 minutes
            }

            this._trace = new ContextLogger(logger, "Connector");
            this._baseUrl = $"https://{config.Host}/";
            this._apiUrl = $"{_baseUrl}api/rest/";

            this._trace.Debug($"REST facade started for host {config.Host} - URI {_apiUrl}*");

            this._cookieContainer = new CookieContainer();

            HttpClientHandler handler = new HttpClientHandler()
            {
                CookieContainer = _cookieContainer
            };

            // The lambda captures config, so the flag is read at each TLS handshake. When it is
            // set, any certificate is accepted; otherwise the handshake succeeds only when there
            // are no policy errors.
            handler.ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage,
                                                           X509Certificate2 cert,
                                                           X509Chain cetChain,
                                                           System.Net.Security.SslPolicyErrors policyErrors) =>
            {
                return config.IgnoreServerCertificateErrors || policyErrors == System.Net.Security.SslPolicyErrors.None;
            };

            this._httpClient = new HttpClient(handler);
            this._httpClient.Timeout = TimeSpan.FromSeconds(config.RequestTimeoutSeconds);

            // The header is set once and sent with every request: base64 of ASCII
            // "username:password". NetworkCredential is used only to read the configured password
            // back as a plain string.
            this._httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(Encoding.ASCII.GetBytes($"{config.Username}:{new NetworkCredential(string.Empty, config.Password).Password}")));
        }

        /// <summary>
        /// Setting Expires to a day in the past marks each cookie for the base URL as expired, so
        /// the container stops sending it on later requests.
        /// </summary>
        private void RemoveCookies()
        {
            foreach (Cookie c in _cookieContainer.GetCookies(new Uri(_baseUrl)))
            {
                c.Expires = DateTime.Now.Subtract(TimeSpan.FromDays(1));
            }
        }

        /// <summary>
        /// A non-success status with optional set returns a result with a null stream instead of
        /// throwing, except for 401. A 403 on an optional request therefore also returns the empty
        /// result.
        /// </summary>
        public async Task<PowerStoreConnectorPagesResult> GetResponseStreamAsync(string uri,
                                                                                 IProgress<IProgressDetails> progressReport,
                                                                                 CancellationToken cancellationToken,
                                                                                 bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            if (this._disposed)
            {
                throw new InvalidOperationException("Connector has been Disposed.");
            }

            // There are two steps: sending the request and reading the result. Complete in the
            // finally block runs on every exit, including the early optional return and any thrown
            // exception.
            var progress = new StepProgressHandler(progressReport, steps: 2, _trace);

            try
            {
                this._trace.Debug($"Getting {uri}...");
                progress.NextStep("Performing Get request...");

                var res = await _httpClient.GetAsync($"{_apiUrl}{uri}", cancellationToken);

                if (res.IsSuccessStatusCode == false)
                {
                    string errorPayload = await res.Content.ReadAsStringAsync();
                    this._trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {errorPayload}");

                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return new PowerStoreConnectorPagesResult(null, true);
                    }
                    else
                    {
                        ThrowExceptionForErrorStatusCodes(res.StatusCode, errorPayload);
                    }
                }

                progress.NextStep("Reading result...");

                // The second argument is false only for 206 Partial Content. For example, 200
                // gives true and 206 gives false.
                return new PowerStoreConnectorPagesResult(
                    await res.Content.ReadAsStreamAsync(),
                    res.StatusCode != HttpStatusCode.PartialContent);
            }
            catch (OperationCanceledException ex)
            {
                // HttpClient reports its own Timeout as an OperationCanceledException. The
                // caller's token tells the two cases apart: if the token was cancelled, the
                // exception is rethrown; otherwise it becomes a TimeoutException.
                if (cancellationToken.IsCancellationRequested)
                {
                    // Request cancelled by user
                    throw;
                }
                else
                {
                    // Request timed out
                    throw new TimeoutException("Timeout occurred while collecting data from the PowerStore appliance.", ex);
                }
            }
            catch (PowerStoreConnectorException)
            {
                // Exceptions thrown by ThrowExceptionForErrorStatusCodes inside the try are
                // rethrown here so the general catch below does not wrap them a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new PowerStoreConnectorException(
                    "GartaTro were unable to collect from PowerStore due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                    ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Follows the same flow as the GET overload, with two differences. postData is serialized
        /// to JSON with JObject.FromObject, and existing cookies are expired first.
        /// </summary>
        public async Task<PowerStoreConnectorPagesResult> GetResponseStreamAsync<T>(string uri,
                                                                                    T postData,
                                                                                    IProgress<IProgressDetails> progressReport,
                                                                                    CancellationToken cancellationToken,
                                                                                    bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNull(postData, nameof(postData));

            if (this._disposed)
            {
                throw new InvalidOperationException("Connector has been Disposed.");
            }

            var progress = new StepProgressHandler(progressReport, steps: 2, _trace);

            try
            {
                this._trace.Debug($"Posting to {uri}...");

                // This runs before the request, so each POST goes out carrying only the default
                // headers and none of the cookies gathered from earlier responses.
                RemoveCookies();

                progress.NextStep("Performing Post request...");

                // JObject.FromObject needs an object that serializes to a JSON object. A primitive
                // or a collection would throw here, and the general catch would wrap that in
                // PowerStoreConnectorException.
                var json = JObject.FromObject(postData).ToString();

                var res = await _httpClient.PostAsync($"{_apiUrl}{uri}", new StringContent(json, Encoding.UTF8, "application/json"), cancellationToken);

                if (res.IsSuccessStatusCode == false)
                {
                    string errorPayload = await res.Content.ReadAsStringAsync();
                    this._trace.Error($"Failed POST {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {errorPayload}");

                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return new PowerStoreConnectorPagesResult(null, true);
                    }
                    else
                    {
                        ThrowExceptionForErrorStatusCodes(res.StatusCode, errorPayload);
                    }
                }

                progress.NextStep("Reading result...");

                return new PowerStoreConnectorPagesResult(
                    await res.Content.ReadAsStreamAsync(),
                    res.StatusCode != HttpStatusCode.PartialContent);
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // Request cancelled by user
                    throw;
                }
                else
                {
                    // Request timed out
                    throw new TimeoutException("Timeout occurred while collecting data from the PowerStore appliance.", ex);
                }
            }
            catch (PowerStoreConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PowerStoreConnectorException(
                    "GartaTro were unable to collect from PowerStore due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                    ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// The header goes onto DefaultRequestHeaders, so it is sent with every later GET and POST
        /// from this connector, not only the next one.
        /// </summary>
        public void SetCustomHeader(string headerName, string headerValue)
        {
            _httpClient.DefaultRequestHeaders.Add(headerName, headerValue);
        }

        /// <summary>
        /// This method never returns normally; every branch throws. The response body becomes the
        /// inner exception, so the server's text travels with the user-facing message.
        /// </summary>
        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode, string payload)
        {
            var ex = payload == null ? null : new PowerStoreConnectorException(payload);

            switch ((int)resStatusCode)
            {
                case 400:   // Bad request
                case 404:   // Not Found
                case 405:   // Method not allowed
                case 406:   // Not acceptable
                case 415:   // Unsupported media type
                    throw new PowerStoreConnectorException(
                        "GartaTro were unable to collect all data from the PowerStore appliance.\r\n Contact GartaTro support",
                        ex);

                // 401 is also the one status that bypasses the optional flag in the request
                // methods, so bad credentials always surface as this exception.
                case 401:   // Unauthorized
                case 403:   // Forbidden
                    throw new PowerStoreConnectorException(
                        "Invalid Username or Password.\r\n Update credentials and retry",
                        ex);

                case 416:   // Requested Range Not Satisfiable
                    throw new PowerStoreConnectorException(
                        "Unable to retrieve data.\r\n Retry the collection, if this does not resolve the issue contact support.",
                        ex);

                case 422:   // Unprocessable Entity
                case 500:   // Internal Server Error
                case 503:   // Service Unavailable
                    throw new PowerStoreConnectorException(
                        "An error occurred collecting data from the PowerStore appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.",
                        ex);

                // Unlisted codes keep their number and name in the message. For example, 409
                // yields "Status code 409 - Conflict".
                default:
                    throw new PowerStoreConnectorException(
                        $"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the PowerStore appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.",
                        ex);
            }
        }
        /// <summary>
        /// The finalizer calls the same Dispose, so the _disposed flag keeps the work from running
        /// twice.
        /// </summary>
        ~PowerStoreConnector()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The null-conditional calls matter when the constructor threw on a failed Enforce
            // check before the fields were assigned, because the finalizer still runs on that
            // object.
            if (this._disposed == false)
            {
                this._trace?.Debug("PowerStore Connector disposed.");
                this._httpClient?.Dispose();
                this._disposed = true;
            }
        }
    }

    /// <summary>
    /// Used for both mapped HTTP failures and wrapped unexpected errors. The request methods let it
    /// pass through unchanged.
    /// </summary>
    public class PowerStoreConnectorException : Exception
    {
        public PowerStoreConnectorException(string message, Exception innerException) : base(message, innerException)
        { }

        public PowerStoreConnectorException(string message) : base(message)
        { }
    }
}
