/*
 * Client for the upload web service, where each session step (start session, negotiate protocol,
 * prepare a file, upload a fragment, mark a file complete, pause, end) is a POST to a path under
 * BaseUrl. The JSON steps go through two PostAsync helpers: both serialize the request, and the
 * typed one also deserializes the response. A single HttpClient is built lazily from the config
 * and released by ResetHttpClient, which both Dispose and the proxy fallback use. On a 407
 * response while a proxy is in use, the helpers switch the shared config to bypass the proxy,
 * rebuild the client and retry once.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Consumer.Uploader.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GartaTro.Consumer.Uploader
{
    [ExcludeFromCodeCoverage]
    public class UploaderServiceClient : IUploaderServiceClientApi, IDisposable
    {
        readonly ITrace Trace;
        readonly UploaderConfig _config;

        /// <summary>
        /// Null until the HttpClient property first builds a client, and null again after
        /// ResetHttpClient.
        /// </summary>
        HttpClient _httpClient = null;


        /// <summary>
        /// The trailing slash is added to the passed config object itself, so a name such as
        /// "endUploadSession" joins as base plus name; without it, base "x" would give
        /// "xendUploadSession".
        /// </summary>
        public UploaderServiceClient(UploaderConfig config, ITrace trace)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.BaseUrl, nameof(config.BaseUrl));

            _config = config;

            // Ensure "/" suffix, for composing web API paths.
            if (!_config.BaseUrl.EndsWith("/"))
                _config.BaseUrl += "/";

            Trace = new ContextLogger(trace, "ClientAPI");
            Trace.Debug("Http Client initialized.");
        }

        ~UploaderServiceClient()
        {
            Dispose();
            Trace.Debug("Http Client finalized.");
        }


        /// <summary>
        /// The client is built once and reused. Proxy use and timeout are read from the config only
        /// at build time, so changes to them take effect only after ResetHttpClient.
        /// </summary>
        HttpClient HttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    var handler = new HttpClientHandler
                    {
                        UseProxy = !_config.BypassProxy
                    };

                    // The lambda reads IgnoreServerCertificateErrors from the config at each
                    // handshake, not at build time, and decides through MethodB.
                    handler.ServerCertificateCustomValidationCallback += (HttpRequestMessage sender, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors) =>
                    {
                        return MethodB(sender, errors, _config.IgnoreServerCertificateErrors);
                    };

                    _httpClient = new HttpClient(handler);

                    // Add a new Request Message header
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // Zero or a negative value keeps HttpClient's default timeout; for example, 30
                    // sets a limit of 30 seconds for each request.
                    if (_config.RequestTimeoutSeconds > 0)
                    {
                        _httpClient.Timeout = TimeSpan.FromSeconds(_config.RequestTimeoutSeconds);
                    }
                }

                return _httpClient;
            }
        }

        /// <summary>
        /// Accepts the certificate when there are no SSL policy errors, or when certificate errors
        /// are to be ignored.
        /// </summary>
        bool MethodB(object sender, SslPolicyErrors sslErrors, bool ignoreServerCertificateErrors)
        {
            return ignoreServerCertificateErrors || sslErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Disposing and clearing the field makes the next HttpClient access build a new client
        /// from the current config.
        /// </summary>
        private void ResetHttpClient()
        {
            if (_httpClient != null) _httpClient.Dispose();
            _httpClient = null;
        }

        /// <summary>
        /// Posts JSON and ignores the response body on success. On failure it puts the status code
        /// and body into the HttpRequestException message, for example "500 " followed by the body
        /// text.
        /// </summary>
        async Task PostAsync<TReq>(string api, TReq requestObject, CancellationToken cancellationToken)
        {
            string address = _config.BaseUrl + api;
            string contentStr = JsonConvert.SerializeObject(requestObject);
            using (var httpContent = new StringContent(contentStr, Encoding.UTF8, "application/json"))
            {
                using (HttpResponseMessage httpResponseMessage = await HttpClient.PostAsync(address, httpContent, cancellationToken))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        // The retry is bounded: BypassProxy is now true, so the retried call
                        // cannot take this branch again, and any later failure comes from the
                        // retry.
                        if (httpResponseMessage.StatusCode == HttpStatusCode.ProxyAuthenticationRequired && !_config.BypassProxy)
                        {
                            Trace.Info("Default Proxy authentication failed. Trying to bypass.");
                            _config.BypassProxy = true;
                            ResetHttpClient();

                            await this.PostAsync<TReq>(api, requestObject, cancellationToken);
                            return;
                        }

                        string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

                        Trace.Error($"Api {api} failed with status code {(int)httpResponseMessage.StatusCode} {httpResponseMessage.StatusCode} - {responseContent}");

                        throw new HttpRequestException($"{(int)httpResponseMessage.StatusCode} {responseContent}");
                    }
                }
            }
        }

        /// <summary>
        /// Typed variant: it reads the body before checking the status, so the same text serves
        /// both the error message and deserialization into TResp.
        /// </summary>
        async Task<TResp> PostAsync<TResp, TReq>(string api, TReq requestObject, CancellationToken cancellationToken)
        {
            string address = $"{_config.BaseUrl}{api}";
            string contentStr = JsonConvert.SerializeObject(requestObject);
            using (var httpContent = new StringContent(contentStr, Encoding.UTF8, "application/json"))
            {
                using (HttpResponseMessage httpResponseMessage = await HttpClient.PostAsync(address, httpContent, cancellationToken))
                {
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.ProxyAuthenticationRequired && !_config.BypassProxy)
                        {
                            Trace.Info("Default Proxy authentication failed. Trying to bypass.");
                            _config.BypassProxy = true;
                            ResetHttpClient();

                            return await this.PostAsync<TResp, TReq>(api, requestObject, cancellationToken);
                        }
                        Trace.Error($"Api {api} failed with status code {(int)httpResponseMessage.StatusCode} {httpResponseMessage.StatusCode} - {responseContent}");
                        throw new HttpRequestException($"{(int)httpResponseMessage.StatusCode} {responseContent}");
                    }
                    return JsonConvert.DeserializeObject<TResp>(responseContent);
                }
            }
        }

        /// <summary>
        ///  This function informs the server that the collector wants to end an upload session.
        /// The server might or might not cease supporting the session.
        /// 
        /// This function should be called after all the necessary files are loaded.
        /// </summary>
        /// <param name="endUploadSessionRequest"></param>
        public Task EndUploadSession(EndUploadSessionRequest endUploadSessionRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"EndUploadSession for session {endUploadSessionRequest.Session}");
            return PostAsync("endUploadSession", endUploadSessionRequest, cancellationToken);
        }



        /// <summary>
        /// This function is called when a specific file has completed its upload.
        /// </summary>
        /// <param name="fileUploadCompleteRequest"></param>
        public Task FileUploadComplete(FileUploadCompleteRequest fileUploadCompleteRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"FileUploadComplete for session {fileUploadCompleteRequest.Session} FileId: {fileUploadCompleteRequest.FileId}");
            return PostAsync("fileUploadComplete", fileUploadCompleteRequest, cancellationToken);
        }


        /// <summary>
        ///  This function negotiates with the server the protocol to use for the upload.
        /// </summary>
        /// <param name="negotiateProtocolRequest"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<NegotiateProtocolResponse> NegotiateProtocol(NegotiateProtocolRequest negotiateProtocolRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"NegotiateProtocol for client {negotiateProtocolRequest.Client}");
            // Server and UseProtocol are only logged here; the response is returned to the caller
            // unchanged.
            var response = await PostAsync<NegotiateProtocolResponse, NegotiateProtocolRequest>("negotiateProtocol", negotiateProtocolRequest, cancellationToken);
            Trace.Debug($"Server {response.Server} Using protocol {response.UseProtocol} ");
            return response;
        }



        public Task PauseSession(PauseSessionRequest pauseSessionRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"PauseSession for SessionId: {pauseSessionRequest.Session}");
            return PostAsync("pauseSession", pauseSessionRequest, cancellationToken);
        }



        /// <summary>
        /// Obtains instructions for uploading a concrete file in the context of an already started session.
        /// </summary>
        /// <param name="request"></param>
        public async Task<PrepareForFileUploadResponse> PrepareForFileUpload(PrepareForFileUploadRequest request, CancellationToken cancellationToken)
        {
            Trace.Debug($"PrepareForFileUpload for SessionId: {request.Session} FileName: {request.Filename} FileType: {request.FileType}");
            var response = await PostAsync<PrepareForFileUploadResponse, PrepareForFileUploadRequest>("prepareForFileUpload", request, cancellationToken);

            Trace.Debug($"Ready to upload - for SessionId: {request.Session} FileName: {request.Filename} FileId {response.FileId}");
            return response;
        }



        /// <summary>
        /// Starts an upload session.
        /// This function informs the server the collector intentions to upload some file fragments.
        /// The server process the request and assings a session Id.
        /// </summary>
        /// <param name="startUploadSessionRequest"></param>
        public async Task<StartUploadSessionResponse> StartUploadSession(StartUploadSessionRequest startUploadSessionRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"StartUploadSession for CollectorId: {startUploadSessionRequest.CollectorId} ProjectName: {startUploadSessionRequest.ProjectName} Protocol: {startUploadSessionRequest.Protocol} NumberOfFiles: {startUploadSessionRequest.NumberOfFiles}");
            var uploadSession = await PostAsync<StartUploadSessionResponse, StartUploadSessionRequest>("startUploadSession", startUploadSessionRequest, cancellationToken);
            Trace.Info($"Session started. Id: {uploadSession.Session}");
            return uploadSession;
        }


        /// <summary>
        /// Uploads one fragment of a file as binary content.
        /// </summary>
        /// <param name="uploadFileFragmentRequest"></param>
        public async Task UploadFileFragment(UploadFileFragmentRequest uploadFileFragmentRequest, CancellationToken cancellationToken)
        {
            Trace.Debug($"UploadFileFragment for session {uploadFileFragmentRequest.Session} file: {uploadFileFragmentRequest.FileId} seq: {uploadFileFragmentRequest.Sequence} length: {uploadFileFragmentRequest.Length}");

            // Session and FileId are URL-encoded into the query string, so a session "a b" is sent
            // as "a+b"; Sequence is inserted as it is.
            string address = String.Format("{0}uploadFileFragment?Session={1}&FileId={2}&Sequence={3}", _config.BaseUrl,
                HttpUtility.UrlEncode(uploadFileFragmentRequest.Session),
                HttpUtility.UrlEncode(uploadFileFragmentRequest.FileId),
                uploadFileFragmentRequest.Sequence);

            // Only the first Length bytes of Buffer are sent, so one larger buffer can carry
            // fragments of any shorter size.
            using (var http_content = new ByteArrayContent(uploadFileFragmentRequest.Buffer, 0, uploadFileFragmentRequest.Length))
            {
                // Sets the content type to application/octet-stream, removing any existing value
                // first.
                http_content.Headers.Remove("Content-Type");
                http_content.Headers.Add("Content-Type", "application/octet-stream");

                HttpClient.DefaultRequestHeaders.Accept.Clear();

                using (HttpResponseMessage httpResponseMessage = await HttpClient.PostAsync(address, http_content, cancellationToken))
                {
                    // Unlike the JSON helpers, this path has no proxy fallback and no error log;
                    // the status code and body go into the exception.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

                        throw new HttpRequestException($"{(int)httpResponseMessage.StatusCode} {responseContent}");
                    }

                }
            }
        }

        /// <summary>
        /// Can be called more than once, because ResetHttpClient skips disposal when there is no
        /// client.
        /// </summary>
        public void Dispose()
        {
            ResetHttpClient();
            Trace.Debug($"Disposed");
        }
    }
}
