/*
 * Performs GET and POST requests through HttpWebRequest. One cookie container is kept and reused
 * across all requests of an instance, so a session cookie set by one call is sent on later calls.
 * Each request gets the instance's timeout, the requested TLS protocol set and credentials: Basic
 * for the exact URI when BasicAuth is set, otherwise the process's default credentials. Results
 * come back as a string, a raw stream, a success flag, or a HttpResponse with body, status and
 * description.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Collector.Common.Http
{
    [ExcludeFromCodeCoverage]
    public class HttpHandler : IHttpHandler
    {
        /// <summary>
        /// Applied to every request created afterwards; changing it does not affect requests
        /// already in flight.
        /// </summary>
        public int TimeOutInMilliseconds { get; set; } = 30000; // 30 sec
        public BasicAuth BasicAuth { get; set; }
        public bool IgnoreCertValidation { get; set; }

        /// <summary>
        /// Created on first use and then shared by all requests of this instance, so cookies
        /// persist for the instance's lifetime.
        /// </summary>
        private CookieContainer cookieContainer;

        public async Task<string> GetStringAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            return await GetStringInternalAsync(uri, sslProtocols);
        }

        public async Task<Stream> GetStreamAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            return await GetStreamInternalAsync(uri, sslProtocols);
        }

        public async Task<bool> PostAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None)
        {
            var response = await PostInternalAsync(uri, content, sslProtocols);
            // Only 2xx counts as success. Error statuses such as 404 or 500 surface as a
            // WebException from GetResponseAsync, not as false.
            var status = IsSuccessStatus((int)response.StatusCode);
            response.Close();

            return status;
        }

        /// <summary>
        /// Reads the whole response body into ContentString and copies the numeric status and its
        /// description before the response is closed.
        /// </summary>
        public async Task<HttpResponse> PostVerboseAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None)
        {
            using (var response = await PostInternalAsync(uri, content, sslProtocols))
            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                var responseString = await streamReader.ReadToEndAsync();

                HttpResponse httpResponse = new HttpResponse();
                httpResponse.ContentString = responseString;
                httpResponse.StatusCode = (int)response.StatusCode;
                httpResponse.Message = response.StatusDescription;
                response.Close();

                return httpResponse;
            }
        }

        public bool IsSuccessStatus(int statusCode)
        {
            return statusCode >= 200 && statusCode < 300;
        }

        private async Task<string> GetStringInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            using (var response = await GetInternalAsync(uri, sslProtocols))
            using (var responseStream = response.GetResponseStream())
            using (var streamReader = new StreamReader(responseStream))
            {
                var responseString = await streamReader.ReadToEndAsync();
                streamReader.Close();
                responseStream.Close();
                response.Close();

                return responseString;
            }
        }

        private async Task<Stream> GetStreamInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            var response = await GetInternalAsync(uri, sslProtocols);
            // The response is left open here. The caller owns the returned stream, and closing it
            // is what releases the connection.
            return response.GetResponseStream();
        }

        /// <summary>
        /// Builds the request, attaches credentials and waits for the response. The cast holds
        /// because WebRequest.Create returns an HttpWebRequest for http and https URIs.
        /// </summary>
        private async Task<HttpWebResponse> GetInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            var request = GetRequest(uri, sslProtocols);
            request.Credentials = GetCredentials(uri);

            var response = await request.GetResponseAsync();
            return (HttpWebResponse)response;
        }

        private async Task<HttpWebResponse> PostInternalAsync(string uri, HttpContent content = null, SslProtocols sslProtocols = SslProtocols.None)
        {
            var request = GetRequest(uri, sslProtocols);
            request.Credentials = GetCredentials(uri);
            request.Method = "POST";

            // With no content, the POST is sent with no body written at all; otherwise the length
            // is set first, since HttpWebRequest needs ContentLength before the request stream is
            // opened.
            if (content != null)
            {
                var contentBytes = await content.ReadAsByteArrayAsync();

                request.ContentLength = contentBytes.Length;
                using (var requestStream = await request.GetRequestStreamAsync())
                {
                    await requestStream.WriteAsync(contentBytes, 0, contentBytes.Length);
                }
            }

            var response = await request.GetResponseAsync();

            return (HttpWebResponse)response;
        }

        private HttpWebRequest GetRequest(String uri, SslProtocols sslProtocols)
        {
            // After creation, the requested protocol set is written into a non-public
            // HttpWebRequest property through reflection, so the choice applies to this request
            // alone rather than to the process (.NET Framework only; on .NET the property is gone
            // and the system default protocols apply).
            var request = (HttpWebRequest)WebRequest.Create(uri);

            //Work around the limitation on .Net Framework < 4.6.2
            typeof(HttpWebRequest)
                .GetProperty("SslProtocols", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?.SetValue(request, sslProtocols);

            request.Timeout = TimeOutInMilliseconds;

            // Created on first use only, so every request made by this instance shares the same
            // cookies.
            if (this.cookieContainer == null)
            {
                this.cookieContainer = new CookieContainer();
            }
            request.CookieContainer = this.cookieContainer;

            if (this.IgnoreCertValidation)
            {
                request.ServerCertificateValidationCallback +=
                    (sender, certificate, chain, policyErrors) =>
                    {
                        return true;
                    };
            }

            return request;
        }

        private ICredentials GetCredentials(string uri)
        {
            if (this.BasicAuth != null)
            {
                // The credential is bound to this exact URI and the Basic scheme, so it is offered
                // only for that address.
                CredentialCache cache = new CredentialCache
                {
                    { new Uri(uri), "Basic", this.BasicAuth.NetworkCredential }
                };

                return cache;
            }

            // Without BasicAuth, the request falls back to the credentials of the account running
            // the process.
            return CredentialCache.DefaultCredentials;
        }
    }
}
