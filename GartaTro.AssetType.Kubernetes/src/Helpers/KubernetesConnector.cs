/*
 * Wraps HTTP GET access to a Kubernetes API server and returns each JSON response body as a
 * JObject. Failures become a KubernetesConnectorException, a TimeoutException or a cancellation.
 * The constructor normalises the base URL and, when client certificate data is configured, loads
 * the cluster CA that later pins server validation. The HttpClient is built lazily on first use:
 * GetClientHandler picks bearer-token or client-certificate mode, then the Http getter adds either
 * the token header or a client certificate. GenerateX509 assembles that certificate through
 * ExtractKeyParameters, CreateKeyStore and CreateCertificate. GetAsync sends the request and hands
 * the response to ValidateResponse, which parses JSON through GetJsonResponse or maps error status
 * codes to messages.
 */
namespace GartaTro.AssetType.Kubernetes.Helpers
{
    #region usings

    using GartaTro.AssetType.Kubernetes.Config;
    using GartaTro.AssetType.Kubernetes.Exceptions;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Common.Interfaces;
    using GartaTro.Collector.Common.Progress;
    using GartaTro.Collector.Common.Trace;
    using Newtonsoft.Json.Linq;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Pkcs;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    #endregion usings

    /// <summary>
    /// When the user entry has both a token and client certificate data, the token wins in both
    /// GetClientHandler and the Http getter, so the client certificate is neither attached nor used
    /// for CA pinning.
    /// </summary>
    public class KubernetesConnector : IKubernetesConnector, IDisposable
    {
        #region Constructor and Destructor

        public KubernetesConnector(ITrace traceLog, KubernetesConnectorConfig config)
        {
            Enforce.NotNull(config, nameof(config));

            Enforce.NotNull(traceLog, nameof(traceLog));
            this.Trace = new ContextLogger(traceLog, nameof(KubernetesConnector));
            this._config = config;
            _baseUrl = config.BaseUrl + (config.BaseUrl.EndsWith("/") ? "" : "/");

            try
            {
                // The CA is required only when client certificate data is present; it becomes the
                // single entry of _rootCerts, which the certificate-mode validation callback later
                // pins against.
                if (config?.NamedAuthInfo?.User?.ClientCertificateData != null)
                {
                    if (string.IsNullOrWhiteSpace(config.CaCertificate))
                    {
                        this.Trace.Error("Certificate Authority Data property (certificate-authority-data) is missing and required to work with Client Certificates.");
                        throw new KubernetesConnectorException("Certificate Authority Data property (certificate-authority-data) is missing and required to work with Client Certificates.");
                    }

                    // The PEM markers are removed and the rest is decoded as base64; whitespace
                    // between base64 lines is ignored by Convert.FromBase64String, while any other
                    // leftover text makes decoding or parsing throw into the general catch below.
                    var caX509 = new X509Certificate2(Convert.FromBase64String(config.CaCertificate.Trim().Replace("-----BEGIN CERTIFICATE-----", String.Empty)
                                                                                                      .Replace("-----END CERTIFICATE-----", String.Empty)));
                    this._rootCerts.Add(caX509);
                }
            }
            catch (KubernetesConnectorException)
            {
                // Rethrows the missing-CA error unchanged so the generic handler below does not
                // wrap it a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Any decoding or certificate parsing failure is logged and wrapped, with the
                // original exception kept as the inner exception.
                this.Trace.Error("Failed to parse certificate-authority-data property", ex);
                throw new KubernetesConnectorException("Failed to parse certificate-authority-data property", ex);
            }

            this.Trace.Debug("KubernetesConnector started");
        }

        ~KubernetesConnector()
        {
            // Releases the HttpClient if the instance was never disposed explicitly; Dispose does
            // nothing when the field is already null.
            Dispose();
        }

        #endregion

        #region Private Fields and Properties

        private readonly KubernetesConnectorConfig _config;

        private ITrace Trace { get; }
        private HttpClient _httpClientInternal;

        private readonly string _baseUrl;
        /// <summary>
        /// Holds the CA loaded by the constructor when client certificate data is set, and is empty
        /// otherwise; the certificate-mode validation callback reads its last entry.
        /// </summary>
        private List<X509Certificate2> _rootCerts = new List<X509Certificate2>();

        private HttpClient Http
        {
            get
            {
                // The first access builds the client; later accesses return the same instance
                // until Dispose clears the field.
                if (_httpClientInternal == null)
                {
                    // GetClientHandler returns null when the user entry has neither a token nor
                    // client certificate data, and HttpClient rejects a null handler, so one of
                    // the two must be configured.
                    var clientHandler = GetClientHandler();

                    // The timeout comes from RequestTimeoutSeconds; when it elapses the request is
                    // cancelled, and GetAsync reports this as a TimeoutException.
                    _httpClientInternal = new HttpClient(clientHandler) { Timeout = TimeSpan.FromSeconds(this._config.RequestTimeoutSeconds) };

                    _httpClientInternal.BaseAddress = new Uri(_baseUrl);


                    // AddToken must run after _httpClientInternal is assigned above, because it
                    // writes the header straight to that field rather than going through this
                    // getter.
                    if (this._config.NamedAuthInfo.User.Token?.Length > 0)
                    {
                        AddToken();
                    }
                    else if (this._config.NamedAuthInfo.User.ClientCertificateData?.Length > 0)
                    {
                        // Certificate data without key data attaches nothing, leaving the
                        // manual-mode handler with an empty ClientCertificates list.
                        if (this._config.NamedAuthInfo.User.ClientKeyData?.Length > 0)
                        {
                            // On bad certificate or key data, GenerateX509 throws a
                            // KubernetesConnectorException during the first request; GetAsync logs
                            // it and rethrows it unchanged.
                            clientHandler.ClientCertificates.Add(GenerateX509(_config));
                        }
                    }

                    // Every request asks for JSON, which matches the JObject parsing in
                    // GetJsonResponse.
                    var mediaType = new MediaTypeWithQualityHeaderValue("application/json");
                    _httpClientInternal.DefaultRequestHeaders.Accept.Add(mediaType);
                }

                return _httpClientInternal;
            }
        }

        private void AddToken()
        {
            // Sets the default Authorization header to Bearer plus the value passed to the
            // HandleSecureString callback, so the header applies to every request made through
            // this client.
            Encryption.HandleSecureString(this._config.NamedAuthInfo.User.Token, (str) => {
                this._httpClientInternal.DefaultRequestHeaders.Authorization =
                  new AuthenticationHeaderValue("Bearer", str);
            });
        }

        private HttpClientHandler GetClientHandler()
        {
            HttpClientHandler clientHandler = null;
            // In token mode, the server certificate is accepted when there are no policy errors,
            // or whatever the errors are when IgnoreServerCertificateErrors is set; no CA pinning
            // takes place.
            if (this._config.NamedAuthInfo.User.Token?.Length > 0)
            {
                clientHandler = new HttpClientHandler()
                {
                    ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
                    {
                        return _config.IgnoreServerCertificateErrors || policyErrors == SslPolicyErrors.None;
                    }
                };

            }
            else if (this._config.NamedAuthInfo.User.ClientCertificateData?.Length > 0)
            {
                // In certificate mode, the Manual option makes the handler present only the
                // certificates added to ClientCertificates, which the Http getter fills.
                clientHandler = new HttpClientHandler()
                {
                    ClientCertificateOptions = ClientCertificateOption.Manual,

                    ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
                    {
                        // The configured CA is offered as an extra store only when the default
                        // chain check failed, for example because the cluster CA is not installed
                        // on the machine.
                        if (policyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
                        {
                            foreach (var rootCa in _rootCerts)
                            {
                                cetChain.ChainPolicy.ExtraStore.Add(rootCa);
                            }
                        }
                        // Allowing an unknown CA lets Build succeed for a chain that ends at the
                        // configured CA even though it is not a trusted root; trust is then
                        // decided by the root comparison below.
                        cetChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

                        var chain = cetChain.Build(cert);

                        // _rootCerts is non-empty here because this handler is built only when
                        // certificate data is set, and for that case the constructor required and
                        // loaded a CA.
                        var pinnedRootCa = _rootCerts[_rootCerts.Count - 1];
                        var chainRootCa = cetChain.ChainElements[cetChain.ChainElements.Count - 1].Certificate;

                        // Accepts only when three conditions hold: the chain builds, its root is
                        // byte-for-byte the configured CA, and no error other than the chain error
                        // remains, unless IgnoreServerCertificateErrors is set. The flag never
                        // bypasses the root match. For example, ChainErrors combined with
                        // NameMismatch and a matching root masks down to NameMismatch, so the
                        // certificate is rejected unless the flag is set.
                        return chain && chainRootCa.RawData.SequenceEqual(pinnedRootCa.RawData) && (_config.IgnoreServerCertificateErrors || (policyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.None);
                    }
                };
            }

            // Null when the user entry has neither a token nor client certificate data.
            return clientHandler;
        }

        #endregion

        #region IKubernetesConnector Implementation

        /// <summary>
        /// When optional is true, a non-success status returns null instead of throwing, so callers
        /// passing true must handle a null result.
        /// </summary>
        public async Task<JObject> GetAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)

        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            // The two progress steps match the two NextStep calls below, and Complete in the
            // finally block closes the progress on every path.
            var progress = new StepProgressHandler(progressReport, 2, this.Trace);

            try
            {
                this.Trace.Debug($"Getting {uri}...");

                progress.NextStep(@"Performing Get request...");

                var response = await this.Http.GetAsync(uri.StartsWith("http")
                                                ? uri
                                                : this._baseUrl + uri,
                                                    cancellationToken);

                progress.NextStep(@"Reading result...");

                return await ValidateResponse(uri, optional, response);
            }
            catch (OperationCanceledException ex)
            {
                //Validate we are not here cause the user request a cancellation or cause of timeout
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                else
                {
                    // HttpClient signals its own timeout as a cancelled operation, so a
                    // cancellation while the caller's token is untouched is reported as a
                    // TimeoutException.
                    throw new TimeoutException("Timeout occurred while collecting data from the Kubernetes appliance.", ex);
                }
            }
            catch (KubernetesConnectorException ex)
            {
                // Errors already mapped by ValidateResponse or GenerateX509 pass through
                // unchanged; this clause must stay before the general Exception clause, which
                // would wrap them again.
                this.Trace.Debug(ex.ToString());
                throw;
            }
            catch (HttpRequestException httpEx)
            {
                // Name-resolution and connection failures are recognised only when the inner
                // exception's message contains these exact phrases; every other failure gets the
                // generic message.
                if (httpEx.InnerException?.Message?.Contains("The remote name could not be resolved") == true || httpEx.InnerException?.Message?.Contains("Unable to connect to the remote server") == true)
                    throw new KubernetesConnectorException("Cluster Unreachable", httpEx.InnerException);
                else
                    throw new KubernetesConnectorException("GartaTro was unable to connect to Kubernetes Array due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", httpEx);
            }
            catch (Exception ex)
            {
                // Applies the same message matching to failures that are not raised as
                // HttpRequestException.
                if (ex.InnerException?.Message?.Contains("The remote name could not be resolved") == true || ex.InnerException?.Message?.Contains("Unable to connect to the remote server") == true)
                    throw new KubernetesConnectorException("Cluster Unreachable", ex.InnerException);
                else
                    throw new KubernetesConnectorException("GartaTro was unable to connect to Kubernetes Array due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.", ex);
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// For a non-success status, optional requests log a warning and return null. Otherwise the
        /// error is logged and ThrowExceptionForErrorStatusCodes throws, so the method never
        /// returns normally for a non-optional failure.
        /// </summary>
        private async Task<JObject> ValidateResponse(string uri, bool optional, HttpResponseMessage res)
        {
            if (res.IsSuccessStatusCode)
            {
                return await this.GetJsonResponse(res);
            }
            else
            {
                // The body is read as text before any JSON attempt, so the raw payload is
                // available for logging and as the fallback error message.
                string errorPayload = await res.Content.ReadAsStringAsync();
                if (optional)
                {
                    this.Trace.Warn($"Optional collection {_baseUrl + uri} failed with response {errorPayload}");
                    return null;
                }
                this.Trace.Error($"Failed {res.RequestMessage.Method} {_baseUrl + uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {errorPayload}");

                var innerMessage = errorPayload;
                JObject jsonResult = null;
                // An error body that is not a JSON object is ignored here, after GetJsonResponse
                // has logged it, and the raw payload stays as the message.
                try
                {
                    jsonResult = await this.GetJsonResponse(res);
                }
                catch (KubernetesConnectorException)
                {
                }
                // A non-empty "msg" field replaces the raw payload, so {"msg":"denied"} yields
                // "denied"; an empty payload with no msg leads to no inner exception at all.
                if (jsonResult != null && jsonResult["msg"] != null && !string.IsNullOrEmpty(jsonResult["msg"].ToString()))
                {
                    innerMessage = jsonResult["msg"].ToString();
                }
                ThrowExceptionForErrorStatusCodes(res.StatusCode, innerMessage);

                return jsonResult;
            }
        }

        /// <summary>
        /// Parse failures, including a body that is a JSON array or not JSON at all, are logged
        /// with the request URI and body and rethrown as a KubernetesConnectorException.
        /// </summary>
        private async Task<JObject> GetJsonResponse(HttpResponseMessage response)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                this.Trace.Error($"{response.RequestMessage.RequestUri} response was {await response.Content.ReadAsStringAsync()}", e);
                throw new KubernetesConnectorException("An error occurred collecting data from the Kubernetes appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.", e);
            }
        }

        private void ThrowExceptionForErrorStatusCodes(HttpStatusCode resStatusCode, string innerExceptionMessage = "")
        {
            // The inner exception carries the server's message only when that message is
            // non-empty.
            KubernetesConnectorException innerException = string.IsNullOrEmpty(innerExceptionMessage) ? null : new KubernetesConnectorException(innerExceptionMessage);
            // Every branch throws. Status codes are grouped into user-facing messages, and any
            // unlisted code falls to default, which adds the number and enum name; for example,
            // 502 gives "Status code 502 - BadGateway".
            switch (resStatusCode)
            {
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.UnsupportedMediaType:
                    throw new KubernetesConnectorException($"GartaTro was unable to collect all data from the Kubernetes appliance.", innerException);
                // Both 401 and 403 produce the credentials message, whatever the configured auth
                // mode.
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    throw new KubernetesConnectorException("Invalid Username or Password.\r\nUpdate credentials and retry", innerException);

                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    throw new KubernetesConnectorException("Unable to retrieve data.\r\nRetry the collection, if this does not resolve the issue contact support.", innerException);
                case (HttpStatusCode)422:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.ServiceUnavailable:
                    throw new KubernetesConnectorException("An error occurred collecting data from the Kubernetes appliance.\r\nRetry the collection.\r\nIf this does not resolve the issue contact support.", innerException);
                default:
                    throw new KubernetesConnectorException($"An error (Status code {(int)resStatusCode} - {resStatusCode}) occurred collecting data from the Kubernetes appliance.\r\nRetry the collection.\r\nIf this does not resolve the issue contact support.", innerException);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // The null check makes repeated calls harmless, and clearing the field means a later
            // request through Http builds a new client instead of reusing a disposed one.
            if (this._httpClientInternal != null)
            {
                this.Trace.Debug("Kubernetes Connector disposed.");
                this._httpClientInternal.Dispose();
                this._httpClientInternal = null;
            }
        }

        #endregion
        #region Private Certificate Methods

        /// <summary>
        /// Both config values are decoded from base64. The certificate bytes go to BouncyCastle's
        /// parser and the key bytes are read as PEM text; the pair is packed into an in-memory
        /// PKCS#12 store and reloaded as an X509Certificate2 that carries the key. Any failure,
        /// including invalid base64, becomes a KubernetesConnectorException whose message includes
        /// the cause.
        /// </summary>
        private static X509Certificate2 GenerateX509(KubernetesConnectorConfig config)
        {
            X509Certificate2 certificate = null;
            try
            {
                Encryption.HandleSecureString(config.NamedAuthInfo.User.ClientCertificateData, (clientCertificateDataStr) =>
                {
                    Encryption.HandleSecureString(config.NamedAuthInfo.User.ClientKeyData, (clientKeyDataStr) =>
                    {
                        var x509CertificateByteArray = Convert.FromBase64String(clientCertificateDataStr);
                        var keyByteArray = Convert.FromBase64String(clientKeyDataStr);

                        var x509 = new X509Certificate2(x509CertificateByteArray);

                        // Load in raw X509Certificate for ClientKeyData usage
                        var rawCert = new X509CertificateParser().ReadCertificate(new MemoryStream(x509CertificateByteArray));
                        var keyParameters = ExtractKeyParameters(keyByteArray);

                        var keyStore = CreateKeyStore(rawCert, keyParameters);
                        certificate = CreateCertificate(keyStore);
                    });
                });
            }
            catch (Exception ex)
            {
                throw new KubernetesConnectorException("Failed to parse client certificate or key: " + ex.Message, ex);
            }

            return certificate;
        }

        private static AsymmetricKeyParameter ExtractKeyParameters(byte[] keyData)
        {
            // Load in ClientKeyData from byte[] content
            using (var textReader = new StreamReader(new MemoryStream(keyData)))
            {
                var pemReader = new PemReader(textReader);

                // Only the first PEM object is read. A key pair yields its private half, a lone
                // key parameter is kept only if it is private, and anything else, including no PEM
                // object, returns null.
                var pemObject = pemReader.ReadObject();
                if (pemObject is AsymmetricCipherKeyPair o)
                {
                    return o.Private;
                }

                if (pemObject is AsymmetricKeyParameter k && k.IsPrivate)
                {
                    return k;
                }

                return null;
            }
        }

        private static Pkcs12Store CreateKeyStore(Org.BouncyCastle.X509.X509Certificate bcCert, AsymmetricKeyParameter keyParameters)
        {
            // create keystore content from raw certificate and key

            var keyStore = new Pkcs12StoreBuilder().Build();
            var entry = new X509CertificateEntry(bcCert);

            // The certificate and key share the subject DN as their alias, and the key entry lists
            // the certificate as its one-element chain, so the two stay paired when the store is
            // saved.
            keyStore.SetCertificateEntry(bcCert.SubjectDN.ToString(), entry);
            keyStore.SetKeyEntry(bcCert.SubjectDN.ToString(), new AsymmetricKeyEntry(keyParameters), new[] { entry });
            return keyStore;
        }

        private static X509Certificate2 CreateCertificate(Pkcs12Store keyStore)
        {
            // The same password string is used to save and to reload the store, so the two must
            // stay equal or loading fails; Exportable keeps the private key exportable from the
            // loaded certificate.
            var pwd = "";
            using (var stream = new MemoryStream())
            {
                keyStore.Save(stream, pwd.ToCharArray(), new SecureRandom());
                // Load keystore containing private key
                return new X509Certificate2(stream.ToArray(), pwd, X509KeyStorageFlags.Exportable);
            }
        }
        #endregion

    }
}
