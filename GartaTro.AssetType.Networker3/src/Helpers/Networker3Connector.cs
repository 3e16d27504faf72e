/*
 * Sends authenticated HTTPS GET requests to a Networker REST API and returns the body as a stream
 * or a string. The constructor precomputes the Basic credential and the base address, and each
 * request appends the caller's relative path to it. The Http property creates one HttpClient on
 * first use and reuses it until Dispose. Both request paths report two progress steps and route
 * error statuses through ThrowExceptionForErrorStatusCodes. A timeout becomes TimeoutException and
 * any other unexpected failure becomes Networker3ConnectorException.
 */
using GartaTro.AssetType.Networker3.Config;
using GartaTro.AssetType.Networker3.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using System;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Networker3.Helpers
{
    [ExcludeFromCodeCoverage]
    public class Networker3Connector : INetworker3Connector, IDisposable
    {
        private readonly Networker3Config _config;
        /// <summary>
        /// Null until Http first builds it and again after Dispose, so a later request creates a
        /// fresh client.
        /// </summary>
        private HttpClient _httpClientInternal;
        /// <summary>
        /// Base64 of the UTF-8 text "Username:Password"; for example user "a" and password "b" give
        /// "a:b", which encodes to "YTpi".
        /// </summary>
        private readonly string _authentication;
        /// <summary>
        /// Ends with a slash, so a request path such as "jobs" is appended directly after
        /// "global/".
        /// </summary>
        private readonly string _apiUrl;
        private ITrace Trace { get; }
        
        public Networker3Connector(ITrace traceLog, Networker3Config config)
        {
            Enforce.NotNull(config, nameof(config));

            _config = config;

            // A null username or password concatenates as empty text, so no exception is raised
            // here.
            _authentication = Convert.ToBase64String(Encoding.UTF8.GetBytes(_config.Username + ":" + _config.Password));
            _apiUrl = $"https://{_config.Host}:{_config.Port}/nwrestapi/v3/global/";

            Trace = new ContextLogger(traceLog, nameof(Networker3Connector));
            Trace.Debug("Networker3Connector started");
        }

        /// <summary>
        /// Requests the base address with an empty path; a 401 or 403 status surfaces as the
        /// invalid-credentials exception.
        /// </summary>
        public async Task TestAuthentication(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, nameof(progress));
            await GetStream(string.Empty, progress, cancellationToken);
        }

        /// <summary>
        /// The checks run in this non-async wrapper, so they happen before any request is sent.
        /// </summary>
        public Task<Stream> GetStream(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            Enforce.NotNull(uri, nameof(uri));
            Enforce.NotNull(progress, nameof(progress));
            return GetResponseStreamAsync(uri, progress, cancellationToken, optional);
        }

        public Task<string> GetString(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(uri, nameof(uri));
            Enforce.NotNull(progress, nameof(progress));
            return GetResponseStringAsync(uri, progress, cancellationToken);
        }

        private async Task<Stream> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            // Two steps: sending the request, then reading the body; the finally block completes
            // progress on success and on failure.
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            
            try
            {
                Trace.Debug($"Getting {_apiUrl+uri}...");
                progress.NextStep("Performing Get request...");

                // The header is set on the shared client's defaults before each call, so every
                // request from this instance carries the same credential.
                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", _authentication);
                var res = await Http.GetAsync(_apiUrl + uri, cancellationToken);

                if (!res.IsSuccessStatusCode)
                {
                    // The error body is read so it can be logged alongside the status code.
                    var payload = await res.Content.ReadAsStringAsync();
                    if (optional)
                    {
                        Trace.Warn($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {payload}");
                        // Callers that pass optional must handle a null stream.
                        return null;
                    }
                    
                    Trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {payload}");
                    // Every branch of this method throws, so the lines below run only for success
                    // statuses.
                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                    
                }

                progress.NextStep("Reading result...");
                
                return await res.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException cc)
            {
                // HttpClient reports its own Timeout as a cancellation; if the caller's token was
                // not cancelled, the cancellation came from the timeout and is reported as
                // TimeoutException.
                if (cancellationToken.IsCancellationRequested)
                    throw;
                throw
                    new TimeoutException(
                        "Timeout occurred while collecting data from the Networker appliance.",cc);
            }
            catch(Networker3ConnectorException)
            {
                // Rethrown unchanged so the status-specific messages are not replaced by the
                // generic wrapper below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a rejected certificate or a network error, is wrapped
                // with the original kept as inner exception.
                throw
                    new Networker3ConnectorException(
                        "GartaTro was unable to collect from Networker due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",ex);
            }
            finally
            {
                progress.Complete();
            }
        }
        
        /// <summary>
        /// Follows the same flow as GetResponseStreamAsync but has no optional mode: every failure
        /// status throws, and on success the body is returned as text.
        /// </summary>
        private async Task<string> GetResponseStringAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            try
            {
                Trace.Debug($"Getting {_apiUrl+uri}...");
                progress.NextStep("Performing Get request...");

                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", _authentication);
                var res = await Http.GetAsync(_apiUrl + uri, cancellationToken);
                
                if (!res.IsSuccessStatusCode)
                {
                    var response = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                    Trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {response}");
                    
                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }
                
                progress.NextStep("Reading result...");
                
                return await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException cc)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw;
                throw
                    new TimeoutException(
                        "Timeout occurred while collecting data from the Networker appliance.",cc);
            }
            catch(Networker3ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw
                    new Networker3ConnectorException(
                        "GartaTro was unable to collect from Networker due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        ~Networker3Connector()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The null check and the reset below make every call after the first do nothing.
            if (_httpClientInternal != null)
            {
                _httpClientInternal.Dispose();
                _httpClientInternal = null;
            }
        }

        /// <summary>
        /// Timeout is read once, when the client is created, so later changes to the config do not
        /// affect it. The certificate callback reads _config on every handshake.
        /// </summary>
        private HttpClient Http
        {
            get
            {
                if (_httpClientInternal == null)
                {
                    // A server certificate is accepted when the ignore setting is on or when
                    // validation found no policy errors; otherwise the handshake fails and the
                    // request ends as Networker3ConnectorException.
                    var webRequestHandler = new HttpClientHandler
                                                {
                                                    ServerCertificateCustomValidationCallback =
                                                        (httpRequestMessage, cert, cetChain, policyErrors) =>
                                                        _config.IgnoreServerCertificateErrors ||
                                                        policyErrors == System.Net.Security.SslPolicyErrors.None
                                                };

                    _httpClientInternal = new HttpClient(webRequestHandler) 
                                              {
                                                  Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds)
                                              };
                }
                return _httpClientInternal;
            }
        }

        /// <summary>
        /// Maps a failed status to a user-facing exception. 401 and 403 point to credentials,
        /// request-shape errors point to support, and 416, 422 and server errors suggest a retry.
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
                    throw new Networker3ConnectorException(
                        $"GartaTro was unable to collect all data from the Networker appliance.\r\n Contact GartaTro support");
                case 401:
                case 403:
                    throw new Networker3ConnectorException(
                        $"Invalid Username or Password.\r\n Update credentials and retry");
                case 416:
                    throw new Networker3ConnectorException(
                        $"Unable to retrieve data.\r\n Retry the collection, if this does not resolve the issue contact support.");
                case 422:
                case 500:
                case 503:
                    throw new Networker3ConnectorException(
                        $"An error occurred collecting data from the Networker appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
                // Any other status reports its number and enum name; for example 502 gives "Status
                // code 502 - BadGateway".
                default:
                    throw new Networker3ConnectorException(
                        $"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the Networker appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
            }
        }

    }
}
