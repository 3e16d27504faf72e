/*
 * Talks to a storage array's REST interface over HTTPS with Basic credentials, returning either
 * deserialized UnityResponse objects or raw response streams. Both constructors build one
 * HttpClient for the connector's life, and it carries the credentials and a client header on every
 * request. Authenticate issues a GET, follows redirects itself through
 * HandleRedirectWithHttpRequest, and adds the CSRF token from the reply to those same default
 * headers. GetResponseAsync and GetResponseStreamAsync append a relative uri to the base URL and
 * report two progress steps. They turn HTTP timeouts into TimeoutException and other unexpected
 * failures into UnityConnectorException. After Dispose the client is released and both GET methods
 * refuse to run.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.AssetType.Unity.Config;
using GartaTro.AssetType.Unity.Exceptions;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace GartaTro.AssetType.Unity.Helpers
{
    /// <summary>
    /// Connects to a Unity storage array
    /// </summary>
    public class UnityConnector : IUnityConnector
    {
        /// <summary>
        /// Header name read from the Authenticate reply and then added to the client's default
        /// headers, so one constant keeps reading and sending in step.
        /// </summary>
        const string CSRF_TOKEN_HEADER = "EMC-CSRF-TOKEN";

        private readonly UnityConfig _config;
        private readonly HttpClient _httpClient;

        private readonly String _baseUrl;

        private ITrace Trace { get; }

        /// <summary>
        /// Set by Dispose; both GET methods check it before sending and throw
        /// InvalidOperationException once it is true.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityConnector" /> class.
        /// </summary>
        /// <param name="traceLog">The trace log.</param>
        /// <param name="config">Unity configuration</param>
        /// <param name="httpClientHandler">The http client handler.</param>
        /// <exception cref="ArgumentNullException">Thrown when config is null.</exception>
        public UnityConnector(ITrace traceLog, UnityConfig config, HttpClientHandler httpClientHandler)
        {
            Enforce.NotNull(config, nameof(config));

            Trace = new ContextLogger(traceLog, nameof(UnityConnector));

            _config = config;

            // Host, User and Password must be non-blank because they form the base URL and the
            // Basic credentials built below.
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNullOrWhitespace(config.Password, nameof(config.Password));

            Trace.Debug($"UnityConnector started");

            _baseUrl = $"https://{config.Host}/";

            // The seven-minute limit applies to each request; when it expires the client cancels
            // without the caller's token being set, which the GET methods report as
            // TimeoutException. In this overload, certificate checks, redirects and cookies all
            // depend on the caller's handler.
            _httpClient = new HttpClient(httpClientHandler)
            {
                Timeout = TimeSpan.FromMinutes(7)
            };

            // Basic credentials are "User:Password" in UTF-8, then Base64, e.g. user "a" and
            // password "b" give "a:b" and the value "YTpi"; as a default header they go with every
            // request, redirected ones included.
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(config.User + ":" + config.Password)));

            // Set as a default header, so it accompanies every request this client sends.
            _httpClient.DefaultRequestHeaders.Add("X-EMC-REST-CLIENT", "true");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityConnector" /> class.
        /// </summary>
        /// <param name="traceLog">The trace log.</param>
        /// <param name="config">Unity configuration</param>
        /// <exception cref="ArgumentNullException">Thrown when config is null.</exception>
        public UnityConnector(ITrace traceLog, UnityConfig config)
        {
            Enforce.NotNull(config, nameof(config));

            Trace = new ContextLogger(traceLog, nameof(UnityConnector));

            _config = config;

            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNullOrWhitespace(config.Password, nameof(config.Password));

            Trace.Debug($"UnityConnector started");

            _baseUrl = $"https://{config.Host}/";

            // Automatic redirects are off so HandleRedirectWithHttpRequest can follow them itself,
            // and the cookie container keeps cookies set by responses and sends them back on later
            // requests from this client.
            HttpClientHandler handler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                ServerCertificateCustomValidationCallback =
                    (httpRequestMessage, cert, cetChain, policyErrors) =>
                    {
                        // The config flag is read each time a certificate is validated, not once
                        // here; when set, any certificate is accepted, otherwise only one with no
                        // policy errors.
                        if (_config.IgnoreServerCertificateErrors)
                        {
                            return true;
                        }
                        else
                        {
                            return policyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                    },
                CookieContainer = new CookieContainer()
            };

            // Same client setup as the other constructor; disposing this client also disposes the
            // handler built above.
            _httpClient = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMinutes(7)
            };

            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(config.User + ":" + config.Password)));

            _httpClient.DefaultRequestHeaders.Add("X-EMC-REST-CLIENT", "true");
        }

        /// <summary>
        /// Authenticate with the Unity storage array
        /// </summary>
        /// <param name="uri">Uri to establish a session with</param>
        /// <param name="progressReport">Progress report</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public async Task Authenticate(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Every failure, including the missing-token error thrown inside and cancellation, is
            // rewrapped below as UnityConnectorException naming the host, so
            // OperationCanceledException never leaves this method.
            try
            {
                Trace.Info("Establishing Unity connection...");
                string requestUrl = _baseUrl + uri;
                Trace.Info("Getting..." + requestUrl);
                HttpResponseMessage response = await HandleRedirectWithHttpRequest(requestUrl, cancellationToken);
                // A single step, advanced by ParseResponse once the reply deserializes.
                StepProgressHandler progress = new StepProgressHandler(progressReport, 1, Trace);
                // ParseResponse throws for non-success statuses, including a redirect still
                // pending after the redirect limit, and for a body that deserializes to null; its
                // result is not kept, so the call only validates the reply.
                await ParseResponse(response, requestUrl, progress);

                if (response.IsSuccessStatusCode)
                {
                    Trace.Info("Session esablished with unity");
                    // TryGetValues leaves csrfTokenValues null when the header is absent, which
                    // the next check treats as a failure.
                    response.Headers.TryGetValues(CSRF_TOKEN_HEADER, out var csrfTokenValues);
                    // The token's first value must be non-empty; otherwise authentication fails
                    // even though the status was successful.
                    if (csrfTokenValues == null || csrfTokenValues.FirstOrDefault().Length == 0)
                    {
                        Trace.Error("Warning: No EMC-CSRF-TOKEN in the headers.");
                        throw new UnityConnectorException("No EMC-CSRF-TOKEN in the headers.");
                    }

                    // Added to the default headers, so every later request on this client,
                    // including those from GetResponseAsync and GetResponseStreamAsync, sends the
                    // token.
                    _httpClient.DefaultRequestHeaders.Add(CSRF_TOKEN_HEADER, csrfTokenValues);
                }
            }
            catch (Exception ex)
            {
                throw new UnityConnectorException($"Failed to connect to the Unity storage array: {_config.Host}", ex);
            }
        }

        /// <summary>
        /// Get a response from the Unity storage array
        /// </summary>
        /// <param name="uri">Uri of data to retrieve</param>
        /// <param name="progressReport">Progress report</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="ignoreUnprocessableContent">Indicates whether to ignore and return null for Unprocessable Entity (HTTP 422) responses</param>
        /// <exception cref="ArgumentNullException">Thrown when uri is null or whitespace.</exception>
        public async Task<UnityResponse> GetResponseAsync(
            string uri,
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken,
            bool ignoreUnprocessableContent = false)
        {
            // The uri is validated before the disposed check, so a blank uri raises the argument
            // error even on a disposed connector.
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            string requestUrl = _baseUrl + uri;

            if (_disposed)
            {
                throw new InvalidOperationException("Connector has been Disposed.");
            }

            // This method advances the first step before sending, and ParseResponse advances the
            // second after deserializing; Complete in the finally block runs on every path.
            StepProgressHandler progress = new StepProgressHandler(
                progressReport,
                2, // steps are https request -> read result
                Trace);

            try
            {
                Trace.Debug($"Getting {requestUrl}...");
                progress.NextStep("Performing Get request...");
                
                // Unlike Authenticate, no manual redirect handling happens here; the reply goes to
                // ParseResponse as the client's handler returns it.
                HttpResponseMessage response = await _httpClient.GetAsync(requestUrl, cancellationToken);

                // With ignoreUnprocessableContent set, a 422 reply yields null instead of an
                // exception; every other non-success status throws.
                return await ParseResponse(response, requestUrl, progress, ignoreUnprocessableContent);
            }
            catch (OperationCanceledException ex)
            {
                // HttpClient signals its own timeout as a cancellation too, so one without the
                // caller's token set is reported as a timeout, while a caller-requested
                // cancellation propagates unchanged.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                else
                {
                    throw new TimeoutException("Timeout occurred while collecting data from the Unity appliance.", ex);
                }
            }
            catch (UnityConnectorException)
            {
                // Rethrown as is so the specific messages from ParseResponse are not rewrapped by
                // the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, such as network or JSON errors, becomes a UnityConnectorException
                // with the original kept as the inner exception.
                throw new UnityConnectorException("GartaTro were unable to collect from Unity due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Get a response from the Unity storage array
        /// </summary>
        /// <param name="uri">Uri of data to retrieve</param>
        /// <param name="progressReport">Progress report</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <exception cref="ArgumentNullException">Thrown when uri is null or whitespace.</exception>
        public async Task<Stream> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            string requestUrl = _baseUrl + uri;

            if (_disposed)
            {
                throw new InvalidOperationException("Connector has been Disposed.");
            }

            StepProgressHandler progress = new StepProgressHandler(
                progressReport,
                2, // steps are https request -> read result
                Trace);

            try
            {
                Trace.Debug($"Getting {requestUrl}...");
                progress.NextStep("Performing Get request...");

                HttpResponseMessage httpResMsg = null;
                // Up to three attempts with no delay between them; e.g. replies of 500, 500, 200
                // return the third reply's stream, and three failures throw with the last error
                // message.
                for (int retry = 0; retry < 3; retry++)
                {
                    httpResMsg = await _httpClient.GetAsync(requestUrl, cancellationToken);
                    if (httpResMsg.IsSuccessStatusCode)
                    {
                        break;
                    }
                    
                    // request failed
                    string messagePayload = await httpResMsg.Content.ReadAsStringAsync();
                    string errorMsg = string.Format("Failed to GET {0} with status code {1} - {2} - Response Payload: {3}", uri, (int)httpResMsg.StatusCode, httpResMsg.ReasonPhrase, messagePayload);
                    Trace.Error(errorMsg);
                    // The failed response is released before any further attempt; only its status
                    // code is read after this.
                    httpResMsg.Dispose();

                    // check for logs not available. log states endpoint returns status code 422, skip such failure
                    if (httpResMsg.StatusCode == HttpStatusCode.UnprocessableEntity)
                    {
                        return null;
                    }

                    // retry on failure
                    if (retry != 2)
                    {
                        Trace.Info("Retrying...");
                    }
                    else
                    {
                        throw new UnityConnectorException(errorMsg);
                    }
                }

                progress.NextStep("Reading result...");

                // The successful response is not disposed here, so the returned stream stays
                // readable and is owned by the caller.
                return await httpResMsg.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException ex)
            {
                // Same mapping as in GetResponseAsync: only a cancellation the caller asked for
                // propagates as is.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                else
                {
                    throw new TimeoutException("Timeout occurred while collecting data from the Unity archives.", ex);
                }
            }
            catch (UnityConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new UnityConnectorException("GartaTro were unable to collect from Unity due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Shared by Authenticate and GetResponseAsync: reads the whole body as text, rejects
        /// non-success statuses, deserializes the JSON into UnityResponse and advances progress by
        /// one step only on success.
        /// </summary>
        private async Task<UnityResponse> ParseResponse(HttpResponseMessage response, String requestUrl, StepProgressHandler progress,
            bool ignoreUnprocessableContent = false)
        {
            string responseText = await response.Content?.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                // The payload is cut to its first 512 characters for the message, so a
                // 2000-character error body logs characters 0 to 511; shorter or null bodies are
                // used as they are.
                string errorMsg = string.Format("Failed to GET {0} with status code {1} - {2} - Response Payload: {3}", requestUrl, (int)response.StatusCode, response.ReasonPhrase, (responseText == null || responseText.Length < 512) ? responseText : responseText.Substring(0, 512));
                Trace.Error(errorMsg);
                int responseCode = ((int)response.StatusCode);

                // check for partial data
                if (responseCode == 422 && ignoreUnprocessableContent)
                {
                    return null;
                }

                throw new UnityConnectorException(errorMsg);
            }

            // A body such as the JSON literal null deserializes to null, which the check below
            // turns into an exception, so apart from the allowed 422 case callers get a result or
            // an exception.
            UnityResponse result = JsonConvert.DeserializeObject<UnityResponse>(responseText);

            if (result == null)
            {
                throw new UnityConnectorException("Failed to retrive expected response from server for request uri " + requestUrl);
            }

            progress.NextStep("Reading result...");

            return result;
        }

        /// <summary>
        /// Follows redirect replies up to MaxAutomaticRedirections times and returns the last
        /// response whatever its status; with a limit of 2 and a server always answering 302, three
        /// requests go out and the third 302 is returned.
        /// </summary>
        private async Task<HttpResponseMessage> HandleRedirectWithHttpRequest(string requestUrl, CancellationToken cancellationToken)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage, cancellationToken);
            Trace.Info($"GET response status: {(int)response.StatusCode}");

            for (var redirectCount = 0; IsRedirect(response.StatusCode) && redirectCount < _config.MaxAutomaticRedirections; redirectCount++)
            {
                // A redirect without Location cannot be followed, so it throws
                // UnityConnectorException, which Authenticate wraps.
                if (response.Headers.Location == null)
                {
                    throw new UnityConnectorException("Location Header Not Set On Redirect");
                }

                // A request message cannot be sent twice, so each hop copies the request that
                // produced this response and swaps in the new URI.
                HttpRequestMessage nextRequest = CopyRequest(response.RequestMessage);
                Trace.Info("Redirecting...");
                nextRequest.RequestUri = response.Headers.Location;
                Trace.Info($"Getting... {nextRequest.RequestUri}");
                response = await _httpClient.SendAsync(nextRequest, cancellationToken);
                Trace.Info($"GET response status: {(int)response.StatusCode}");
            }

            return response;
        }

        /// <summary>
        /// Only 301, 302, 303, 307 and 308 count; 300 and 304 are returned like any other status.
        /// </summary>
        private bool IsRedirect(HttpStatusCode statusCode)
        {
            return
                statusCode == HttpStatusCode.MovedPermanently ||
                statusCode == HttpStatusCode.Found ||
                statusCode == HttpStatusCode.SeeOther ||
                statusCode == HttpStatusCode.TemporaryRedirect ||
                statusCode == HttpStatusCode.PermanentRedirect;
        }

        /// <summary>
        /// Copies method, URI and request headers but no content, which is enough for the bodiless
        /// GETs here; client default headers are added again when the copy is sent.
        /// </summary>
        private HttpRequestMessage CopyRequest(HttpRequestMessage originalRequest)
        {
            HttpRequestMessage newRequest = new HttpRequestMessage(originalRequest.Method, originalRequest.RequestUri);

            foreach (KeyValuePair<string, IEnumerable<string>> header in originalRequest.Headers)
            {
                newRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return newRequest;
        }

        /// <summary>
        /// Runs the same Dispose, whose flag stops the client being disposed a second time after an
        /// explicit call.
        /// </summary>
        ~UnityConnector()
        {
            Dispose();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (!_disposed)
            {
                Trace?.Info("Unity Connector disposed.");

                // Disposing the client also releases its handler, including one passed into the
                // first constructor.
                _httpClient?.Dispose();

                _disposed = true;
            }
        }

    }
}
