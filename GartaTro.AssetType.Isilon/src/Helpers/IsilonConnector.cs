/*
 * Sends HTTPS requests to an Isilon management endpoint and turns the replies into JSON objects or
 * IsilonConnectorException errors. The constructor only checks settings and builds the base URL.
 * The Http property creates one HttpClient on first use and logs which TLS versions the host
 * accepts. Before every request it copies the latest isicsrf cookie into X-CSRF-Token and Referer
 * headers. GetAsync and PostAsync pass each response to ValidateResponse, which parses success
 * bodies through GetJsonResponse and maps failures through ThrowExceptionForErrorStatusCodes.
 * Dispose releases the client, so the next access builds a fresh one.
 */
using GartaTro.AssetType.Isilon.Config;
using GartaTro.AssetType.Isilon.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.AssetType.Isilon.Helpers
{
	internal class IsilonConnector : IIsilonConnector
    {
        private readonly IsilonConfig _config;
        /// <summary>
        /// Created lazily by Http and cleared by Dispose; null means the next Http access builds a
        /// new client.
        /// </summary>
        private HttpClient _httpClientInternal;
        /// <summary>
        /// Shared with the handler so that cookies set by responses, such as isicsrf, are kept
        /// across requests and can be read back in Http.
        /// </summary>
        private CookieContainer _cookies;
        private readonly string _baseUrl;
        /// <summary>
        /// Last isicsrf value written into the default headers; it is compared on each Http access
        /// so the headers are rebuilt only when the cookie changes.
        /// </summary>
        private string _token;

        private ITrace Trace { get; }

        public IsilonConnector(ITrace traceLog, IsilonConfig config)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));

            Trace = new ContextLogger(traceLog, nameof(IsilonConnector));
            _config = config;
            _baseUrl = $"https://{_config.Host}:{_config.Port}/";
            Trace.Debug("IsilonConnector started");
        }

        /// <summary>
        /// The HTTP Client for Isilon
        /// </summary>
        private HttpClient Http
        {
            // Every request goes through this getter, so the CSRF header check runs before each
            // call and sees cookies stored by earlier responses.
            get
            {
                if (_httpClientInternal == null)
                {
                    // The container outlives a disposed client, so cookies survive when the client
                    // is rebuilt.
                    if (_cookies == null)
                        _cookies = new CookieContainer();

                    // The handler accepts TLS 1.0 through 1.3. Its certificate callback passes
                    // when IgnoreServerCertificateErrors is set or the chain reports no policy
                    // errors.
                    var httpClientHandler = new HttpClientHandler
                    {
                        CookieContainer = _cookies,
                        SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Tls13,
                        ServerCertificateCustomValidationCallback = (requestMessage, certificate, cetChain, policyErrors) =>
                        {
                            return _config.IgnoreServerCertificateErrors || policyErrors == SslPolicyErrors.None;
                        }
                    };

                    _httpClientInternal = new HttpClient(httpClientHandler);
                    // The value is in seconds, so the default 300 gives a five-minute limit per
                    // request. Expiry surfaces as OperationCanceledException, which the request
                    // methods turn into TimeoutException.
                    _httpClientInternal.Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds);
                    // Runs synchronously once per client creation, so the first request waits for
                    // up to four separate TLS handshakes before it is sent.
                    LogNegotiatedSslProtocol();
                }
                var uri = new Uri(_baseUrl);
                // The isicsrf cookie for the base URL is absent until some response has set it.
                var cookie = _cookies.GetCookies(uri).Cast<Cookie>().FirstOrDefault(x => x.Name == "isicsrf");
                // Only a new or changed cookie value triggers a rebuild; repeated calls with the
                // same cookie leave the headers untouched.
                if (_cookies != null && cookie != null && cookie.Value != _token)
                {
                    _token = cookie.Value;
                    _httpClientInternal.DefaultRequestHeaders.Clear();
                    _httpClientInternal.DefaultRequestHeaders.Add("X-CSRF-Token", cookie.Value);
                    _httpClientInternal.DefaultRequestHeaders.Add("Referer", _baseUrl + "session/1/session");
                }
                return _httpClientInternal;
            }
        }

        /// <summary>
        /// Returns at once when no client exists, so calls after the first, including the
        /// finalizer's, do nothing. The cookie container and token are kept.
        /// </summary>
        public void Dispose()
        {
            if (_httpClientInternal == null)
                return;

            Trace.Debug("Isilon Connector disposed.");

            _httpClientInternal.Dispose();
            _httpClientInternal = null;
        }

        /// <summary>
        /// Post `request` asynchronously and return the JSON result.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="request">The payload to be sent in the body of the POST.</param>
        /// <param name="progress">The observer that will receive progress updates.</param>
        /// <param name="cancellationToken">The request cancellation token.</param>
        public async Task<JObject> PostAsync(string uri, JObject request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The JObject is serialized with ToString and sent as UTF-8 application/json. Optional
            // handling is not requested here, so a failed status throws rather than returning
            // null.
            var stringContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
            return (JObject)await PostContentAsync(uri, stringContent, progress, cancellationToken);
        }

        /// <summary>
        /// When optional is true, a failed status other than 401 is logged as a warning and yields
        /// null instead of an exception.
        /// </summary>
        private async Task<JToken> PostContentAsync(string uri, HttpContent postData, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional = false)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNull(postData, nameof(postData));

            var progress = new StepProgressHandler(progressReport, 3, Trace);
            try
            {
                Trace.Debug($"Posting to {uri}...");
                progress.NextStep("Performing Post request...");
                var res = await Http.PostAsync(uri.StartsWith("http") ? uri : _baseUrl + uri, postData, cancellationToken);

                progress.NextStep("Reading result...");

                return await ValidateResponse(uri, optional, res);
            }
            catch (OperationCanceledException ex)
            {
                // A cancelled caller token is rethrown unchanged. Any other cancellation comes
                // from the HttpClient timeout and is reported as a TimeoutException.
                if (cancellationToken.IsCancellationRequested)
                    throw;
                throw new TimeoutException("Timeout occurred while collecting data from the Isilon appliance.", ex);
            }
            catch (IsilonConnectorException)
            {
                // Errors already mapped by ValidateResponse or GetJsonResponse pass through
                // without being wrapped again.
                throw;
            }
            catch (Exception x)
            {
                Trace.Error($"Unexpected exception {x.Message} at {x.Source}");
                // Anything else, such as a connection failure, is logged and wrapped with the
                // original as the inner exception.
                throw new IsilonConnectorException("GartaTro was unable to collect from Isilon due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", x);
            }
            finally
            {
                // Runs on success and on every failure path, so the progress observer always sees
                // the operation end.
                progress.Complete();
            }
        }


        /// <summary>
        /// Get `uri` asynchronously and return the JSON result.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="progressReport">The observer that will receive progress updates.</param>
        /// <param name="cancellationToken">The request cancellation token.</param>
        public async Task<JObject> GetAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            // Two steps match the two NextStep calls below.
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            try
            {
                Trace.Debug($"Getting {uri}...");
                progress.NextStep("Performing Get request...");
                var res = await Http.GetAsync(uri.StartsWith("http") ? uri : _baseUrl + uri, cancellationToken);

                progress.NextStep("Reading result...");

                // GET never uses optional handling, so every failed status throws.
                return await ValidateResponse(uri, false, res);
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw;
                throw new TimeoutException("Timeout occurred while collecting data from the Isilon appliance.", ex);
            }
            catch (IsilonConnectorException)
            {
                throw;
            }
            catch (Exception x)
            {
                // Unlike the POST path, unexpected errors are wrapped here without being traced.
                throw new IsilonConnectorException("GartaTro was unable to collect to Isilon Array due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", x);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Success bodies are parsed as JSON. Failure bodies are read as text for logging and for
        /// the inner exception message.
        /// </summary>
        private async Task<JObject> ValidateResponse(string uri, bool optional, HttpResponseMessage res)
        {
            if (res.IsSuccessStatusCode)
            {
                return await GetJsonResponse(res);
            }
            var resLogMessage = await res.Content.ReadAsStringAsync();
            // Unauthorized is excluded so that bad credentials fail even optional requests.
            if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
            {
                Trace.Warn($"Optional collection {uri} failed with response {resLogMessage}");
                return null;
            }

            Trace.Error($"Failed {res.RequestMessage.Method} {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {resLogMessage}");

            // ThrowExceptionForErrorStatusCodes throws on every path, so this null return is not
            // reached.
            ThrowExceptionForErrorStatusCodes(res.StatusCode, resLogMessage);
            return null;
        }

        /// <summary>
        /// Reads the response body as a Json object.
        /// </summary>
        /// <exception cref="IsilonConnectorException">The response could not be read or parsed.</exception>
        private async Task<JObject> GetJsonResponse(HttpResponseMessage response)
        {
            // Declared outside the try so the log line can include whatever text was read before
            // parsing failed.
            var responseText = string.Empty;
            try
            {
                responseText = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<JObject>(responseText);
            }
            catch(Exception ex)
            {
                Trace.Error($"{response.RequestMessage.RequestUri} with status code {(int)response.StatusCode} - {response.ReasonPhrase} - Response Payload: {responseText}", ex);
                throw new IsilonConnectorException($"An error occurred collecting data from the Isilon appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.", ex);
            }

        }


        /// <summary>
        /// Maps a status to a user-facing message. The response body, when not empty, travels as
        /// the inner exception's message.
        /// </summary>
        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode, string innerExceptionMessage = "")
        {
            var innerException = !string.IsNullOrEmpty(innerExceptionMessage) ? new IsilonConnectorException(innerExceptionMessage) : null;
            switch ((int)resStatusCode)
            {

                // Client-side request or resource errors share one message.
                case (int)(HttpStatusCode.BadRequest):
                case (int)(HttpStatusCode.NotFound):
                case (int)(HttpStatusCode.MethodNotAllowed):
                case (int)(HttpStatusCode.NotAcceptable):
                case (int)(HttpStatusCode.UnsupportedMediaType):
                    {
                        throw new IsilonConnectorException("GartaTro was unable to collect all data from the Isilon appliance.", innerException);
                    }
                // Credential or permission failures.
                case (int)(HttpStatusCode.Unauthorized):
                case (int)(HttpStatusCode.Forbidden):
                    {
                        throw new IsilonConnectorException("Invalid Username or Password.\r\nUpdate credentials and retry", innerException);
                    }
                // Server-side errors, with 422 given as a number.
                case (int)(HttpStatusCode.InternalServerError):
                case 422:
                case (int)(HttpStatusCode.ServiceUnavailable):
                    {
                        throw new IsilonConnectorException("An error occurred collecting data from the Isilon appliance.\r\nRetry the collection.\r\nIf this does not resolve the issue contact support.", innerException);
                    }
                // 416 gets its own message about data retrieval.
                case 416:
                    {
                        throw new IsilonConnectorException("Unable to retrieve data.\r\nRetry the collection, if this does not resolve the issue contact support.", innerException);
                    }
                default:
                    {
                        // Unlisted codes include the number and the enum name; for example, 502
                        // gives "Status code 502 - BadGateway".
                        throw new IsilonConnectorException($"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the Isilon appliance.\r\nRetry the collection.\r\nIf this does not resolve the issue contact support.", innerException);
                    }
            }
        }

        /// <summary>
        /// Tries each TLS version from newest to oldest, each over its own TCP connection, and logs
        /// the outcome. It affects only logging, not the HttpClient.
        /// </summary>
        private void LogNegotiatedSslProtocol()
        {
            var protocolCandidates = new[]
            {
                ("TLS 1.3", SslProtocols.Tls13),
                ("TLS 1.2", SslProtocols.Tls12),
                ("TLS 1.1", SslProtocols.Tls11),
                ("TLS 1.0", SslProtocols.Tls)
            };

            var highestNegotiated = SslProtocols.None;

            // Because the list is ordered newest first, the first successful handshake is the
            // highest version the host accepts. Later successes are logged but do not replace it.
            foreach (var (name, protocol) in protocolCandidates)
            {
                try
                {
                    using (var tcp = new TcpClient(_config.Host, _config.Port))
                    using (var ssl = new SslStream(tcp.GetStream(), false, (sender, cert, chain, errors) =>
                        {
                            // Uses the same certificate rule as the HttpClient handler.
                            return _config.IgnoreServerCertificateErrors || errors == SslPolicyErrors.None;
                        }))
                    {
                        // Sends an empty client certificate list and no revocation check; only the
                        // single protocol under test is offered.
                        ssl.AuthenticateAsClient(_config.Host, new X509CertificateCollection(), protocol, false);

                        Trace.Debug($"SSL/TLS negotiation succeeded for {name}. " + $"Negotiated protocol: {ssl.SslProtocol}");

                        if (highestNegotiated == SslProtocols.None)
                            highestNegotiated = ssl.SslProtocol;
                    }
                }
                catch (Exception ex)
                {
                    // Failures, including refused connections, are logged and do not stop the
                    // remaining attempts.
                    Trace.Debug($"SSL/TLS negotiation failed for {name}: {ex.Message}");
                }
            }

            if (highestNegotiated != SslProtocols.None)
                Trace.Debug( $"SSL/TLS highest negotiated protocol with {_config.Host}:{_config.Port} => {highestNegotiated}");
            else
                Trace.Debug("SSL/TLS negotiation failed for all protocol versions " + $"(TLS 1.3, 1.2, 1.1, 1.0) with {_config.Host}:{_config.Port}. " + "No protocol could be negotiated.");
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="IsilonConnector"/> class.
        /// </summary>
        ~IsilonConnector()
        {
            // Releases the client when the object is collected without Dispose having been called.
            Dispose();
        }
    }
}
