/*
 * Talks to the NetBackup REST API over https on port 1556 of the configured host, through one
 * lazily built HttpClient. Login posts the credentials, deserializes the returned token and sets
 * it as the Authorization header on that shared client, so every later GET carries it. Login must
 * therefore run before GetStream or GetString. Each request reports progress through a step
 * handler and maps HTTP error statuses to NetBackup2ConnectorException through one status-code
 * table. A cancellation that the caller's token did not cause is turned into a TimeoutException.
 * Dispose, also called from the finalizer, releases the client.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.AssetType.NetBackup2.Config;
using GartaTro.AssetType.NetBackup2.Exceptions;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.NetBackup2.Helpers
{
    [ExcludeFromCodeCoverage]
    public class NetBackup2Connector : INetBackup2Connector, IDisposable
    {
        private readonly NetBackup2Config _config;
        private ITrace Trace { get; }

        /// <summary>
        /// Created on first use by Http and set back to null by Dispose.
        /// </summary>
        private HttpClient _httpClientInternal;
        /// <summary>
        /// Null until Login succeeds; while it is set, Login sends no request.
        /// </summary>
        private AuthData _authentication;
        /// <summary>
        /// Every request path is appended to this base. It ends in a slash, which is why GetStream
        /// and GetString trim leading slashes from the paths they receive.
        /// </summary>
        private readonly string _apiUrl;



        /// <summary>
        /// Builds the client on first use. The certificate callback and timeout read _config at
        /// that moment.
        /// </summary>
        private HttpClient Http
        {
            get
            {
                if (_httpClientInternal == null)
                {
                    var clientHandler = new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
                        {
                            // Accepts any certificate when IgnoreServerCertificateErrors is true,
                            // which is the default. Otherwise only a chain with no policy errors
                            // passes.
                            return _config.IgnoreServerCertificateErrors || policyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                    };

                    // The timeout applies to each request. With the default of 300, a request that
                    // takes longer than five minutes is cancelled, and the request methods below
                    // report that as a TimeoutException.
                    _httpClientInternal = new HttpClient(clientHandler)
                    {
                        Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds),
                    };
                }

                return _httpClientInternal;
            }
        }

        public NetBackup2Connector(ITrace traceLog, NetBackup2Config config)
        {
            Enforce.NotNull(config, nameof(config));

            _config = config;
            var port = 1556;
            // Only the host comes from config; the scheme and the port 1556 are fixed.
            _apiUrl = "https://" + _config.Host + ":" + port + "/netbackup/";

            Trace = new ContextLogger(traceLog, nameof(NetBackup2Connector));
            Trace.Debug("NetBackup2Connector started");
        }

        public async Task Login(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Logs in once per instance; a repeat call returns at once while a token is held.
            if (_authentication == null)
            {
                var data = JObject.FromObject(new
                {
                    username = _config.Username,
                    password = _config.Password
                });

                // Post returns null for any failure except 401, which throws instead. A null
                // result here becomes a generic connection error.
                var loginStream = await Post("login", data, progress, cancellationToken);
                if (loginStream == null)
                {
                    throw new NetBackup2ConnectorException("An error occurred connecting to the NetBackup appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
                }

                using (var streamReader = new StreamReader(loginStream, Encoding.UTF8))
                {
                    // Only the token field is bound from the JSON body; Newtonsoft ignores the
                    // other members by default.
                    _authentication = (new JsonSerializer()).Deserialize<AuthData>(new JsonTextReader(streamReader));
                }

                // The token is passed as the scheme with no parameter, so the header value is the
                // bare token.
                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(_authentication.Token);
            }
        }

        public async Task Logout(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Posts an empty JSON object and disposes the returned stream at once. A null stream
            // from a non-401 failure is accepted by using, so such logout failures pass without
            // error.
            using (await Post("logout", new JObject(), progress, cancellationToken))
            {
            }
        }

        public Task<Stream> GetStream(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            Enforce.NotNull(uri, nameof(uri));
            Enforce.NotNull(progress, nameof(progress));

            // "/config/hosts" and "config/hosts" reach the same URL, because _apiUrl already
            // supplies the slash.
            return GetResponseStreamAsync(uri.TrimStart('/'), progress, cancellationToken, optional);
        }

        public Task<string> GetString(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            Enforce.NotNull(uri, nameof(uri));
            Enforce.NotNull(progress, nameof(progress));

            return GetResponseStringAsync(uri.TrimStart('/'), progress, cancellationToken, optional);
        }

        /// <summary>
        /// Runs Dispose if the owner never called it.
        /// </summary>
        ~NetBackup2Connector()
        {
            Dispose();
        }

        /// <summary>
        /// Calls after the first do nothing, because the field is set to null here.
        /// </summary>
        public void Dispose()
        {
            if (_httpClientInternal != null)
            {
                _httpClientInternal.Dispose();
                _httpClientInternal = null;
            }
        }

        /// <summary>
        /// Sends request as a JSON body and returns the response stream. Any non-401 error status
        /// returns null after being logged; a 401 status and any thrown error come out as
        /// exceptions.
        /// </summary>
        private async Task<Stream> Post(string uri, JObject request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNull(request, nameof(request));

            var stepProgress = new StepProgressHandler(progress, 3, Trace);
            try
            {
                Trace.Debug($"Posting to {uri}...");
                var data = JObject.FromObject(request);
                stepProgress.NextStep("Performing Post request...");
                var res = await Http.PostAsync(_apiUrl + uri, new StringContent(data.ToString(), Encoding.UTF8, "application/json"), cancellationToken);

                // The body of a failed response is read only so it can be written to the error
                // trace.
                if (!res.IsSuccessStatusCode)
                {
                    string responseString = await res.Content.ReadAsStringAsync();
                    Trace.Error($"Failed POST {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {responseString}");

                    // Only Unauthorized goes on to the status-code table. That method throws on
                    // every path, so the read below runs only for success statuses.
                    if (res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return null;
                    }

                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }

                stepProgress.NextStep("Reading result...");
                return await res.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException exception)
            {
                // If the caller's token was not cancelled, HttpClient's own timeout fired, so it
                // is reported as a TimeoutException; a real cancellation is rethrown unchanged.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                throw new TimeoutException("Timeout occurred while collecting data from the NetBackup appliance.", exception);
            }
            catch (NetBackup2ConnectorException)
            {
                // Mapped status errors pass through as they are, so the general catch below does
                // not wrap them a second time.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure, such as a connection or TLS error, is wrapped with the
                // original kept as the inner exception.
                throw new NetBackup2ConnectorException("GartaTro were unable to collect from NetBackup due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", exception);
            }
            finally
            {
                // Completes the progress handler on success and on every exception path.
                stepProgress.Complete();
            }
        }

        /// <summary>
        /// Follows the same flow as Post, but for GET. The optional flag chooses how failures are
        /// handled: an optional request returns null on any error status except 401, and a required
        /// one always goes through the status-code table.
        /// </summary>
        private async Task<Stream> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional = false)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            try
            {
                Trace.Debug($"Getting {_apiUrl + uri}...");
                progress.NextStep("Performing Get request...");
                var res = await Http.GetAsync(_apiUrl + uri, cancellationToken);

                if (!res.IsSuccessStatusCode)
                {
                    string responseString = await res.Content.ReadAsStringAsync();
                    Trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {responseString}");

                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        // Ignore failures other than Unauthorized when optional is true.
                        return null;
                    }

                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }

                progress.NextStep("Reading result...");
                // The caller takes ownership of the returned content stream.
                return await res.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException exception)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                throw new TimeoutException("Timeout occurred while collecting data from the NetBackup appliance.", exception);
            }
            catch (NetBackup2ConnectorException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new NetBackup2ConnectorException("GartaTro was unable to collect from NetBackup due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", exception);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Mirrors GetResponseStreamAsync but reads the whole body into a string, which Paginate
        /// needs in order to parse the total count from the first page.
        /// </summary>
        private async Task<string> GetResponseStringAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional = false)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            try
            {
                Trace.Debug($"Getting {_apiUrl + uri}...");
                progress.NextStep("Performing Get request...");
                var res = await Http.GetAsync(_apiUrl + uri, cancellationToken);

                if (!res.IsSuccessStatusCode)
                {
                    string responseString = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                    Trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {responseString}");

                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        // Ignore failures other than Unauthorized when optional is true.
                        return null;
                    }

                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }

                progress.NextStep("Reading result...");
                return await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException exception)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                throw new TimeoutException("Timeout occurred while collecting data from the NetBackup appliance.", exception);
            }
            catch (NetBackup2ConnectorException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new NetBackup2ConnectorException("GartaTro was unable to collect from NetBackup due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", exception);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Turns a status code into a user-facing message. Every path throws, so callers can treat
        /// this call as the end of their error branch.
        /// </summary>
        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode)
        {
            // Switching on the numeric value matches each code listed below.
            switch ((int)resStatusCode)
            {
                case 400: // BadRequest
                case 404: // NotFound
                case 405: // MethodNotAllowed
                case 406: // NotAcceptable
                case 415: // UnsupportedMediaType
                    throw new NetBackup2ConnectorException("GartaTro was unable to collect all data from the NetBackup appliance.\r\n Contact GartaTro support");

                // 403 is treated like 401, as a credentials problem.
                case 401: // Unauthorized
                case 403: // Forbidden
                    throw new NetBackup2ConnectorException("Invalid Username or Password.\r\n Update credentials and retry");

                case 416: // RequestedRangeNotSatisfiable
                    throw new NetBackup2ConnectorException("Unable to retrieve data.\r\n Retry the collection, if this does not resolve the issue contact support.");

                case 422: // UnprocessableEntity
                case 500: // InternalServerError
                case 503: // ServiceUnavailable
                    throw new NetBackup2ConnectorException("An error occurred collecting data from the NetBackup appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");

                // An unlisted code gets a message with its number and enum name; for example, 502
                // produces "Status code 502 - BadGateway".
                default: // Other statuses are not expected.
                    throw new NetBackup2ConnectorException($"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the NetBackup appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");


            }
        }
    }
}
