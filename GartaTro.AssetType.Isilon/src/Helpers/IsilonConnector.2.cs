/*
 * Wraps HTTP access to a storage appliance's REST API and returns JSON bodies as JObject. The Http
 * property creates one HttpClient lazily, sharing a cookie container with its handler. On every
 * access it copies the "isicsrf" session cookie into the X-CSRF-Token and Referer headers, so a
 * request that sets that cookie must run before calls that need the token. GetAsync and PostAsync
 * resolve relative URIs against the base URL and report progress. They pass each response to
 * ValidateResponse, which parses success bodies and turns failing status codes into
 * IsilonConnectorException. Cancellation through the caller's token is rethrown, while any other
 * OperationCanceledException becomes a TimeoutException.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Isilon.Config;
using GartaTro.AssetType.Isilon.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Isilon.Helpers
{
    internal class IsilonConnector : IIsilonConnector
    {
        private readonly IsilonConfig _config;
        private ITrace Trace { get; }
        /// <summary>
        /// Created on first use of Http and reset to null by Dispose.
        /// </summary>
        private HttpClient _httpClientInternal;
        /// <summary>
        /// Created together with the client and attached to its handler, so cookies the server sets
        /// are collected here and read back by Http.
        /// </summary>
        private CookieContainer _cookies;
        /// <summary>
        /// Ends with a slash so relative paths can be appended directly.
        /// </summary>
        private readonly string _baseUrl;
        /// <summary>
        /// Last CSRF cookie value copied into the default headers, so the headers are rebuilt only
        /// when the cookie changes.
        /// </summary>
        private string _token;

        public IsilonConnector(ITrace traceLog, IsilonConfig config)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            // Password is only checked for null, unlike Username and Host, so an empty password
            // passes.
            Enforce.NotNull(config.Password, nameof(config.Password));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));

            Trace = new ContextLogger(traceLog, nameof(IsilonConnector));

            _config = config;
            _baseUrl = $"https://{_config.Host}:{_config.Port}/";

            Trace.Debug("IsilonConnector started");
        }

        private HttpClient Http
        {
            get
            {
                if (_httpClientInternal == null)
                {
                    _cookies = new CookieContainer();
                    // The callback accepts any certificate when IgnoreServerCertificateErrors is
                    // set, otherwise only one with no policy errors.
                    var httpHandler = new WebRequestHandler
                    {
                        ServerCertificateValidationCallback =
                            (httpRequestMessage, cert, cetChain, policyErrors) => _config.IgnoreServerCertificateErrors ||
                                                                                  policyErrors == SslPolicyErrors.None,
                        CookieContainer = _cookies
                    };
                    // When this timeout elapses, HttpClient raises an OperationCanceledException,
                    // which GetAsync and PostContentAsync report as a TimeoutException.
                    _httpClientInternal = new HttpClient(httpHandler)
                    {
                        Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds)
                    };
                }

                // adding csrf token received on successfully login to the headers
                var uri = new Uri(_baseUrl);
                // Reads the cookies stored for the base URL, which are the ones the appliance sets
                // on login.
                var cookie = _cookies.GetCookies(uri).Cast<Cookie>().FirstOrDefault(x => x.Name == "isicsrf");

                // Clear removes every default header, so both headers are added back whenever the
                // token changes.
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
        /// After disposal the next Http access builds a fresh client and cookie container, so any
        /// session cookie is gone and the token headers are not set until a new cookie arrives.
        /// </summary>
        public void Dispose()
        {
            if (_httpClientInternal != null)
            {
                Trace.Debug("Isilon Connector disposed.");
                _httpClientInternal.Dispose();
                _httpClientInternal = null;
            }
        }

        /// <summary>
        /// Sends the JObject as a UTF-8 JSON body, with optional set to false so every failing
        /// status throws.
        /// </summary>
        public async Task<JObject> PostAsync(string uri, JObject request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var content = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
            return (JObject)await PostContentAsync(uri, content, progress, cancellationToken, false);
        }


        private async Task<JToken> PostContentAsync(string uri, HttpContent postData, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNull(postData, nameof(postData));

            // Progress steps are advanced before and after the request and completed in the
            // finally block, even on failure.
            var progress = new StepProgressHandler(progressReport, 3, Trace);

            try
            {

                Trace.Debug("Posting to " + uri + "...", null);
                progress.NextStep("Performing Post request...");

                var res = await Http.PostAsync(uri.StartsWith("http") ? uri : _baseUrl + uri, postData, cancellationToken);

                progress.NextStep("Reading result...");

                return await ValidateResponse(uri, optional, res);
            }
            catch (OperationCanceledException co)
            {
                // The caller's token being signalled means a real cancellation, so it propagates
                // unchanged; otherwise the cancellation came from the client timeout.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                throw new TimeoutException("Timeout occurred while collecting data from the Isilon appliance.", co);
            }
            catch (IsilonConnectorException)
            {
                // Rethrown as is so the status-specific messages from ValidateResponse are not
                // wrapped in the generic error below.
                throw;
            }
            catch (Exception ex)
            {
                Trace.Error("Unexpected exception " + ex.Message + " at " + ex.Source, null);
                // Any other failure, such as a connection or certificate error, is logged and
                // wrapped with the original as inner exception.
                throw new IsilonConnectorException("GartaTro was unable to collect from Isilon due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        public async Task<JObject> GetAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Follows the same flow as PostContentAsync, but always with optional false and with
            // two progress steps.
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            var progress = new StepProgressHandler(progressReport, 2, Trace);
            try
            {
                Trace.Debug("Getting " + uri + "...", null);
                progress.NextStep("Performing Get request...");

                var res = await Http.GetAsync(uri.StartsWith("http") ? uri : _baseUrl + uri, cancellationToken);

                progress.NextStep("Reading result...");

                return await ValidateResponse(uri, false, res);
            }
            catch (OperationCanceledException co)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                throw new TimeoutException("Timeout occurred while collecting data from the Isilon appliance.", co);
            }
            catch (IsilonConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new IsilonConnectorException("GartaTro was unable to collect to Isilon Array due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// On success, returns the parsed body; on failure, it reads the body and tries to parse it
        /// as JSON to pick out the server's "msg" text.
        /// </summary>
        private async Task<JObject> ValidateResponse(string uri, bool optional, HttpResponseMessage res)
        {
            if (res.IsSuccessStatusCode)
            {
                return await GetJsonResponse(res);
            }

            var responsePayload = await res.Content.ReadAsStringAsync();
            JObject responseObj = null;
            try
            {
                responseObj = JsonConvert.DeserializeObject<JObject>(responsePayload);
            }
            catch (JsonException)
            {
                responseObj = null;
            }

            // In optional calls, failures are downgraded to a warning and a null result, except
            // 401, which still throws so bad credentials are reported.
            if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
            {
                Trace.Warn("Optional collection " + uri + " failed with response " + responsePayload, null);
                return null;
            }

            Trace.Error($"Failed {res.RequestMessage.Method} {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {responsePayload}", null);
            var exMessage = responsePayload;
            // The server's "msg" field is preferred when present and non-empty, otherwise the
            // whole payload becomes the message.
            if (responseObj != null && responseObj["msg"] != null && !string.IsNullOrEmpty(responseObj["msg"].ToString()))
            {
                exMessage = responseObj["msg"].ToString();
            }
            // Every status that reaches this call throws, because each switch branch, including
            // default, throws.
            ThrowExceptionForErrorStatusCodes(res.StatusCode, exMessage);
            return responseObj;
        }

        /// <summary>
        /// Parse failures on a success response are logged with the body, which is read a second
        /// time for the log, then wrapped in a generic retry message.
        /// </summary>
        private async Task<JObject> GetJsonResponse(HttpResponseMessage response)
        {
            try
            {
                var contentAsString = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<JObject>(contentAsString);
            }
            catch (Exception ex)
            {
                Trace.Error($"{response.RequestMessage.RequestUri} response was {await response.Content.ReadAsStringAsync()}", ex);
                throw new IsilonConnectorException(
                    "An error occurred collecting data from the Isilon appliance.\r\n" +
                    " Retry the collection.\r\n" +
                    " If this does not resolve the issue contact support.", ex);
            }
        }

        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode, string innerExceptionMessage = "")
        {
            // The server message is carried as an inner exception only when it is non-empty,
            // leaving the outer message user-facing.
            var innerException = !string.IsNullOrEmpty(innerExceptionMessage) ?
                          new IsilonConnectorException(innerExceptionMessage)
                          : null;

            // Switching on the int value lets the literal 422 sit in the same switch as the
            // enum-based cases.
            switch ((int)resStatusCode)
            {
                case (int)HttpStatusCode.BadRequest:
                case (int)HttpStatusCode.NotFound:
                case (int)HttpStatusCode.MethodNotAllowed:
                case (int)HttpStatusCode.NotAcceptable:
                case (int)HttpStatusCode.UnsupportedMediaType:
                    throw new IsilonConnectorException("GartaTro was unable to collect all data from the Isilon appliance.", innerException);
                // Both 401 and 403 are reported as a credentials problem.
                case (int)HttpStatusCode.Unauthorized:
                case (int)HttpStatusCode.Forbidden:
                    throw new IsilonConnectorException("Invalid Username or Password.\r\nUpdate credentials and retry", innerException);
                case (int)HttpStatusCode.RequestedRangeNotSatisfiable:
                    throw new IsilonConnectorException("Unable to retrieve data.\r\nRetry the collection, if this does not resolve the issue contact support.", innerException);
                case 422:
                case (int)HttpStatusCode.InternalServerError:
                case (int)HttpStatusCode.ServiceUnavailable:
                    throw new IsilonConnectorException("An error occurred collecting data from the Isilon appliance.\r\n" +
                                               "Retry the collection.\r\n" +
                                               "If this does not resolve the issue contact support.", innerException);
                default:
                    // Unlisted codes include the number and enum name, for example 409 gives
                    // "Status code 409 - Conflict".
                    throw new IsilonConnectorException($"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the Isilon appliance.\r\n" +
                                               "Retry the collection.\r\n" +
                                               "If this does not resolve the issue contact support.", innerException);
            }
        }

        /// <summary>
        /// The finalizer calls Dispose, so the client is disposed here if the caller never did it.
        /// </summary>
        ~IsilonConnector()
        {
            Dispose();
        }
    }
}
