/*
 * Gives JSON access to a REST API on a storage appliance through one lazily created HttpClient
 * that carries Basic credentials, a timeout and a certificate rule taken from the config. Connect
 * logs in with a POST and then reads the connection information. Dispose posts a logout if a
 * client was ever created. Get and Post open a response stream through the two
 * GetResponseStreamAsync overloads and parse it into a JToken. Those overloads turn HTTP error
 * statuses, timeouts and unexpected failures into CompellentConnectorException or
 * TimeoutException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Compellent.Config;
using GartaTro.AssetType.Compellent.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Compellent.Helper
{
    [ExcludeFromCodeCoverage]
    public class CompellentConnector : ICompellentConnector, IDisposable
    {
        /// <summary>
        /// Supplies the host, port, credentials, timeout and certificate policy; the certificate
        /// flag is read again during every certificate validation.
        /// </summary>
        private readonly CompellentConfig _config;
        /// <summary>
        /// Created on first use by Http and set back to null by Dispose, so its presence tells
        /// Dispose whether any request was made.
        /// </summary>
        private HttpClient _httpClientInternal;
        private readonly string _apiUrl;
        /// <summary>
        /// Filled by Connect from the instanceId field of the connection response.
        /// </summary>
        private string _instanceId;

        private ITrace Trace { get; }

        public CompellentConnector(ITrace traceLog, CompellentConfig config)
        {
            // Fails fast on a null config, since the base URL and later the HTTP client are built
            // from it.
            Enforce.NotNull(config, nameof(config));
            Trace = new ContextLogger(traceLog, nameof(CompellentConnector));
            _config = config;
            _apiUrl = $@"https://{_config.Host}:{_config.Port}/api/rest/";
            Trace.Debug($"{nameof(CompellentConnector)} started");
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization; it
        /// releases the client without posting a logout.
        /// </summary>
        ~CompellentConnector()
        {
            _httpClientInternal?.Dispose();
        }

        public void Dispose()
        {
            // A logout is attempted only when a client exists, that is, after at least one request
            // went through Http.
            if (_httpClientInternal != null)
            {
                try
                {
                    // Runs the asynchronous logout on the thread pool and blocks until it ends,
                    // since Dispose is synchronous; it goes through Post, so an error status or
                    // bad JSON throws and is swallowed below.
                    Task.Run(() => Post("ApiConnection/Logout", new JObject(), null, CancellationToken.None))
                        .GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    // Ignore errors on logout.
                }

                if (_httpClientInternal != null)
                {
                    _httpClientInternal.Dispose();
                    // Clearing the field makes a repeated Dispose skip both the logout and the
                    // second disposal.
                    _httpClientInternal = null;
                }
            }

            GC.SuppressFinalize(this);
        }

        private HttpClient Http
        {
            get
            {
                // Builds the client once and later calls reuse it, so credentials and timeout are
                // fixed by the config values at the first request.
                if (_httpClientInternal == null)
                {
                    var handler = new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage,
                            X509Certificate2 cert,
                            X509Chain cetChain,
                            SslPolicyErrors policyErrors) =>
                        {
                            // Accepts the server certificate when the config says to ignore
                            // certificate errors, and otherwise only when validation reported no
                            // policy errors.
                            return _config.IgnoreServerCertificateErrors || policyErrors == SslPolicyErrors.None;
                        }
                    };
                    // A request that runs longer than this is cancelled by HttpClient and surfaces
                    // as OperationCanceledException, which the request methods turn into
                    // TimeoutException.
                    _httpClientInternal = new HttpClient(handler)
                    {
                        Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds)
                    };
                    _httpClientInternal.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    // Asks for version 4.0 of the REST API on every request.
                    _httpClientInternal.DefaultRequestHeaders.Add("x-dell-api-version", "4.0");
                    // Basic credentials go on every request, the login post included, as base64 of
                    // username:password encoded in UTF-8.
                    _httpClientInternal.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(
                                Encoding.UTF8.GetBytes(_config.Username + ":" + _config.Password)));
                }

                return _httpClientInternal;
            }
        }

        /// <summary>
        /// Posts postData serialised as JSON and returns the raw response stream; when optional is
        /// set, a non-success status other than 401 yields null instead of an exception.
        /// </summary>
        private async Task<Stream> GetResponseStreamAsync<T>(string uri, T postData, IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNull(postData, nameof(postData));

            var progress = new StepProgressHandler(progressReport, 3, Trace);

            try
            {
                Trace.Debug($"Posting to {uri}...");
                // JObject.FromObject needs postData to serialise to a JSON object; an array or
                // primitive throws here and is wrapped as CompellentConnectorException below.
                var data = JObject.FromObject(postData);
                progress.NextStep("Performing Post request...");
                var res = await Http.PostAsync(_apiUrl + uri,
                    new StringContent(data.ToString(), Encoding.UTF8, "application/json"), cancellationToken);

                if (!res.IsSuccessStatusCode)
                {
                    // The error body is read only for the trace message.
                    var body = await res.Content.ReadAsStringAsync();

                    Trace.Error(
                        $"Failed POST {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {body}");
                    // A 401 is never treated as optional, so bad credentials abort even for
                    // optional data.
                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return (null);
                    }

                    // This call always throws, so a failing response never reaches the stream read
                    // below.
                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }

                progress.NextStep("Reading result...");
                return await res.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException ex)
            {
                // A cancelled caller token is rethrown as is; otherwise the cancellation came from
                // the HttpClient timeout and is reported as TimeoutException.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }

                throw new TimeoutException("Timeout occurred while collecting data from the SC appliance.", ex);
            }
            catch (CompellentConnectorException)
            {
                // Keeps the status-code messages from being rewrapped by the general handler
                // below.
                throw;
            }
            catch (Exception e)
            {
                throw new CompellentConnectorException(
                    @"GartaTro was unable to collect from SC due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                    e);
            }
            finally
            {
                // Completes the progress report on success, on a null return and on every
                // exception path.
                progress.Complete();
            }
        }

        /// <summary>
        /// GET counterpart of the POST overload, with the same null-on-optional and exception rules
        /// but only two progress steps.
        /// </summary>
        public async Task<Stream> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            try
            {
                Trace.Debug($"Getting {uri}...");
                progress.NextStep("Performing Get request...");
                var res = await Http.GetAsync(_apiUrl + uri, cancellationToken);
                if (!res.IsSuccessStatusCode)
                {
                    var body = await res.Content.ReadAsStringAsync();
                    Trace.Error(
                        $"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {body}");
                    // As with POST, 401 always throws, even for optional data.
                    if (optional && res.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return (null);
                    }

                    ThrowExceptionForErrorStatusCodes(res.StatusCode);
                }

                progress.NextStep("Reading result...");
                return await res.Content.ReadAsStreamAsync();
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }

                throw new TimeoutException("Timeout occurred while collecting data from the SC appliance.", ex);
            }
            catch (CompellentConnectorException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CompellentConnectorException(
                    @"GartaTro was unable to collect from SC appliance due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                    e);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Always throws, and the status picks the message; for example, 502 is not listed, so it
        /// falls to the default and reads Status code 502 - BadGateway.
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
                    throw new CompellentConnectorException(
                        $"GartaTro was unable to collect all data from the SC appliance.\r\n Contact GartaTro support");
                // Both 401 and 403 are reported as a credentials problem.
                case 401:
                case 403:
                    throw new CompellentConnectorException(
                        "Invalid Username or Password.\r\n Update credentials and retry");
                case 416:
                    throw new CompellentConnectorException(
                        "Unable to retrieve data.\r\n Retry the collection, if this does not resolve the issue contact support.");
                case 422:
                case 500:
                case 503:
                    throw new CompellentConnectorException(
                        "An error occurred collecting data from the SC appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
                default:
                    throw new CompellentConnectorException(
                        "An error (Status code " + (int)resStatusCode + " - " + resStatusCode +
                        ") occurred collecting data from the SC appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.");
            }
        }

        /// <summary>
        /// Only parse errors are wrapped here; exceptions from opening the stream pass through
        /// unchanged because that call sits outside the try, and optional is false, so the stream
        /// is never null.
        /// </summary>
        public async Task<JToken> Post(string uri, JToken request, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            using (var stream = await GetResponseStreamAsync(uri, request, progress, cancellationToken, false))
            using (var reader = new JsonTextReader(new StreamReader(stream)))
            {
                try
                {
                    return await JToken.ReadFromAsync(reader, cancellationToken);
                }
                catch (Exception e)
                {
                    // Server returned an invalid response, abort.
                    throw new CompellentConnectorException(
                        $@"Invalid response from DSM or communication error ({uri}). Please retry collection or contact GartaTro Support",
                        e);
                }
            }
        }

        /// <summary>
        /// Passes optional through; when an optional request gets a null stream, constructing the
        /// StreamReader throws ArgumentNullException, which the general catch below turns into a
        /// null result.
        /// </summary>
        public async Task<JToken> Get(string uri, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, bool optional = false)
        {
            try
            {
                using (var stream = await GetResponseStreamAsync(uri, progress, cancellationToken, optional))
                using (var reader = new JsonTextReader(new StreamReader(stream)))
                {
                    return await JToken.ReadFromAsync(reader, cancellationToken);
                }
            }
            catch (CompellentConnectorException)
            {
                // Exceptions already translated by GetResponseStreamAsync, along with
                // cancellations and timeouts, are rethrown unchanged, so only reader or parse
                // failures reach the general handler.
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (Exception e)
            {
                // For optional data, a malformed body is treated like a missing one and yields
                // null.
                if (!optional)
                {
                    // Server returned an invalid response, abort.
                    throw new CompellentConnectorException(
                        $@"Invalid response from DSM or communication error ({uri}). Please retry collection or contact GartaTro Support",
                        e);
                }

                return (null);
            }
        }

        public async Task<CompellentConnectionInformation> Connect(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // Login and the connection lookup each take one of the two progress steps.
            var connectProgress = new StepProgressHandler(progress, 2, Trace);

            // The empty JSON body is enough because the credentials travel in the Basic header set
            // on the client; the parsed response is discarded.
            await Post(@"ApiConnection/Login", new JObject(),
                connectProgress.NextStepProgress("Login"),
                cancellationToken);
            var connection = await Get("ApiConnection/ApiConnection",
                connectProgress.NextStepProgress("Api Connection"), cancellationToken);

            // Get was called without optional, so failures already throw; this check still rejects
            // a null token.
            if (connection == null)
            {
                throw new CompellentConnectorException("Unable to retrieve ApiConnection information");
            }

            // Expects the response to carry an instanceId field, whose string form is kept on the
            // instance.
            _instanceId = connection["instanceId"].ToString();

            connectProgress.Complete("Connected.");
            // Maps the same JSON onto CompellentConnectionInformation for the caller.
            return connection.ToObject<CompellentConnectionInformation>();
        }
    }
}
