/*
 * Validates Prism Element credentials by sending an authenticated GET to the v2.0 data-at-rest
 * encryption endpoint, then turns the outcome into true or a typed exception. The constructor
 * rejects empty fields and a malformed IP or port before anything is sent. ValidateCredentials
 * builds the URL and Basic header and calls CheckCredentialsAsync, which reports failure by
 * returning an exception rather than throwing it. Each attempt gets a fresh client whose handler,
 * with its certificate check, comes from GetClientHandler.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix
{
    [ExcludeFromCodeCoverage]
    public class CredentialManager : ICredentialManager
    {
        private readonly Credentials _credentials;
        /// <summary>
        /// Certificate hash strings accepted by the validation callback; while the list is empty,
        /// any certificate without SSL policy errors passes.
        /// </summary>
        private readonly List<string> _validCertificates = new List<string>();

        /// <summary>
        /// Throws ArgumentException for a null or empty field and InvalidAddressException for a bad
        /// address or port, so at construction the instance holds a parseable IP and a port in
        /// range.
        /// </summary>
        public CredentialManager(Credentials credentials)
        {
            Guard.ArgumentIsNotNullOrEmpty(credentials.Username, "Username");
            Guard.ArgumentIsNotNullOrEmpty(credentials.Password, "Password");
            Guard.ArgumentIsNotNullOrEmpty(credentials.PrismElementIp, "PrismElementIp");
            Guard.ArgumentIsNotNullOrEmpty(credentials.Port, "Port");
            CheckAddressParameters(credentials.PrismElementIp, credentials.Port);
            _credentials = credentials;
        }

        /// <summary>
        /// Returns a new handler on each call; the callback accepts a server certificate only when
        /// SslPolicyErrors is None and the hash list is empty or contains that certificate's hash
        /// string.
        /// </summary>
        public HttpClientHandler GetClientHandler()
        {
            return new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual,
                ServerCertificateCustomValidationCallback =
                    (sender, certificate, chain, errors) => errors == SslPolicyErrors.None &&
                                                            (_validCertificates.Count == 0 ||
                                                             _validCertificates.Contains(certificate.GetCertHashString()))
            };
        }

        /// <summary>
        /// Tries the configured port first and then port 80 on the same host over plain HTTP; returns
        /// true on the first success and otherwise throws an exception chosen from the last
        /// failure, or from the first when its reply rejected the credentials.
        /// </summary>
        public async Task<bool> ValidateCredentials(CancellationToken cancellationToken)
        {
            var host = _credentials.PrismElementIp.Contains(':') && !_credentials.PrismElementIp.StartsWith("[")
                ? "[" + _credentials.PrismElementIp + "]"
                : _credentials.PrismElementIp;
            var url = $"https://{host}:{_credentials.Port}" +
                            $"{"/PrismGateway/services/rest/v2.0"}" +
                            $"{"/data_at_rest_encryption"}";

            // Basic scheme value: the ASCII bytes of "username:password" in Base64; under
            // Encoding.ASCII, non-ASCII characters become '?'.
            var authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes(_credentials.Username + ":" + _credentials.Password));

            Exception validationException = await CheckCredentialsAsync(url, authHeader, cancellationToken);

            if (validationException == null)
            {
                return true;
            }

            url = $"http://{host}:{80}" +
                  $"{"/PrismGateway/services/rest/v2.0"}" +
                  $"{"/data_at_rest_encryption"}";

            // A first reply that rejected the credentials is kept when the retry fails too, so a
            // closed port 80 is not reported as a network failure.
            Exception retryException = await CheckCredentialsAsync(url, authHeader, cancellationToken);

            if (retryException == null)
            {
                return true;
            }

            // Otherwise the retry's failure decides the outcome; for example, a timeout on the
            // configured port followed by a refused connection on port 80 is reported from the
            // refusal.
            if (!(validationException is InvalidCredentialsException))
            {
                validationException = retryException;
            }


            // A request failure with this message or caused by a socket or web error is mapped to
            // a connectivity error.
            if (validationException is HttpRequestException request &&
                (request.Message == "A socket operation was attempted to an unreachable host." ||
                 request.InnerException is SocketException ||
                 request.InnerException is WebException))
            {
                throw new ConnectivityException(request.Message);
            }

            // HttpClient reports its timeout as a cancellation, so a cancellation the caller did
            // not request is read as an unreachable or wrong address.
            if (validationException is OperationCanceledException exception)
            {

                if (!cancellationToken.IsCancellationRequested)
                {
                    throw new InvalidAddressException("Invalid Address. Please check provided Prism Element IP.");
                }

                // A cancellation the caller requested is rethrown as a new
                // OperationCanceledException that carries only the message.
                throw new OperationCanceledException(exception.Message);
            }

            // Every other outcome, including a non-success status and any other exception type, is
            // reported as bad credentials.
            throw new InvalidCredentialsException("Invalid Credentials. Please check provided Username and Password.");

        }

        /// <summary>
        /// int.TryParse leaves 0 on failure, so a port of "abc" fails just like "0" or "70000". The
        /// IP must parse as an IPv4 or IPv6 literal, so host names are rejected.
        /// </summary>
        private void CheckAddressParameters(string prismElementIp, string port)
        {
            bool validIP = IPAddress.TryParse(prismElementIp, out _);
            int.TryParse(port, out var validPort);
            var validRange = Enumerable.Range(1, 65535).Contains(validPort);

            if (validIP == false || validRange == false)
            {
                throw new InvalidAddressException("Invalid Address. Please check provided Prism Element IP.");
            }
        }

        /// <summary>
        /// Returns null for a success status, an InvalidCredentialsException for any other status
        /// such as 401 or 503, or the exception the request threw; cancellation is caught too, so
        /// this method does not throw.
        /// </summary>
        private async Task<Exception> CheckCredentialsAsync(string validationUrl, string authHeader, CancellationToken cancellationToken)
        {
            Exception requestException = null;

            try
            {
                // Disposing the client also disposes the handler it was given, so each handler
                // lives only for this one request.
                using (var httpClient = new HttpClient(GetClientHandler()))
                {
                    // Each attempt is capped at five seconds; hitting the cap surfaces as an
                    // OperationCanceledException, which ValidateCredentials treats as a bad
                    // address.
                    httpClient.Timeout = TimeSpan.FromSeconds(5);

                    using (var validationResponse = await httpClient.ThreadSafeCallAsync(
                        new Uri(validationUrl),
                        HttpMethod.Get,
                        h => h.Authorization = new AuthenticationHeaderValue("Basic", authHeader),
                        cancellationToken))
                    {
                        if (validationResponse.IsSuccessStatusCode)
                        {
                            return null;
                        }
                    }

                    requestException = new InvalidCredentialsException();
                }
            }
            catch (Exception e)
            {
                requestException = e;
            }

            return requestException;
        }
    }
}
