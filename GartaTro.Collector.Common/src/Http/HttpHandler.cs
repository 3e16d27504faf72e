/*
 * Sends GET and POST requests through HttpWebRequest and returns the body as a string, a stream, a
 * success flag or a status-plus-content record. Every public method goes through an internal
 * helper that builds the request in GetRequest, attaches credentials from GetCredentials and
 * awaits the response. All requests made by one instance share a single cookie container, timeout
 * and certificate setting, so cookies set by one response are sent with later requests. BasicAuth,
 * the timeout and the certificate flag are read each time a request is built, so changing them
 * affects only later requests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Security.Authentication;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace GartaTro.Collector.Common.Http
{
    [ExcludeFromCodeCoverage]
    public class HttpHandler : IHttpHandler
    {
        public BasicAuth BasicAuth { get; set; }
        /// <summary>
        /// Applied to each request's Timeout; the default of 30000 means 30 seconds.
        /// </summary>
        public int TimeOutInMilliseconds { get; set; } = 30000;
        public bool IgnoreCertValidation { get; set; }

        /// <summary>
        /// Created on the first request and then reused, which keeps cookies across calls made on
        /// this instance.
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
            HttpWebResponse response = await PostInternalAsync(uri, content, sslProtocols);
            // Only a 2xx status counts as success; the response is closed before the flag is
            // returned.
            var isSuccess = IsSuccessStatus((int)response.StatusCode);
            response.Close();
            return isSuccess;
        }

        public async Task<HttpResponse> PostVerboseAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None)
        {
            using HttpWebResponse response = await PostInternalAsync(uri, content, sslProtocols);
            // Reads the whole body into memory before the result is built; the using declaration
            // disposes the response when the method exits.
            string responseContent = await new StreamReader(response.GetResponseStream()).ReadToEndAsync();
            var result = new HttpResponse
            {
                ContentString = responseContent,
                StatusCode = (int)response.StatusCode,
                Message = response.StatusDescription
            };
            response.Close();
            return result;
        }

        /// <summary>
        /// Treats the half-open range 200 to 299 as success, e.g. 204 gives true and 300 gives
        /// false.
        /// </summary>
        public bool IsSuccessStatus(int statusCode)
        {
            return statusCode >= 200 && statusCode < 300;
        }

        private async Task<string> GetStringInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            using HttpWebResponse response = await GetInternalAsync(uri, sslProtocols);
            // The body is decoded by StreamReader's default of UTF-8 unless a byte order mark says
            // otherwise, then reader, stream and response are closed in turn.
            Stream responseStream = response.GetResponseStream();
            StreamReader readStream = new StreamReader(responseStream);

            string stringResult = await readStream.ReadToEndAsync();

            readStream.Close();
            responseStream.Close();
            response.Close();

            return stringResult;
        }

        private async Task<Stream> GetStreamInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            // Returns the live response stream without reading it; the caller owns it and must
            // close it.
            HttpWebResponse response = await GetInternalAsync(uri, sslProtocols);
            return response.GetResponseStream();
        }

        private async Task<HttpWebResponse> GetInternalAsync(string uri, SslProtocols sslProtocols = SslProtocols.None)
        {
            HttpWebRequest request = GetRequest(uri, sslProtocols);
            // Credentials are chosen per URI: Basic for that URI when BasicAuth is set, otherwise
            // the process's default credentials.
            request.Credentials = GetCredentials(uri);

            return (HttpWebResponse)(await request.GetResponseAsync());
        }

        private async Task<HttpWebResponse> PostInternalAsync(string uri, HttpContent content = null, SslProtocols sslProtocols = SslProtocols.None)
        {
            HttpWebRequest request = GetRequest(uri, sslProtocols);
            request.Credentials = GetCredentials(uri);
            request.Method = "POST";

            // The whole content is buffered so its length is known; ContentLength has to be set
            // before the request stream is opened.
            byte[] contentBytes = await content.ReadAsByteArrayAsync();
            request.ContentLength = contentBytes.Length;

            // Disposing the request stream ends the upload before the response is awaited.
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                await requestStream.WriteAsync(contentBytes, 0, contentBytes.Length);
            }

            return (HttpWebResponse)(await request.GetResponseAsync());
        }

        private HttpWebRequest GetRequest(string uri, SslProtocols sslProtocols)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            //NOTE: required in order to set a specific SSL version (.NET Framework only; on .NET the
            // member is gone and the system default protocols apply)
            typeof(HttpWebRequest).GetProperty("SslProtocols", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.SetValue(request, sslProtocols);
            request.Timeout = TimeOutInMilliseconds;

            if (cookieContainer == null)
                cookieContainer = new CookieContainer();

            request.CookieContainer = cookieContainer;

            // When enabled, the callback returns true for every certificate, so certificate errors
            // do not fail this request.
            if (IgnoreCertValidation)
            {
                request.ServerCertificateValidationCallback += (sender, certificate, chain, policyErrors) => true;
            }

            return request;
        }

        private ICredentials GetCredentials(string uri)
        {
            if (BasicAuth != null)
            {
                // The cache holds one entry for the request URI with the Basic scheme, so the
                // credential is offered for that URI and scheme.
                return new CredentialCache
                {
                    { new Uri(uri), "Basic", BasicAuth.NetworkCredential }
                };
            }

            // DefaultCredentials stand for the security context the process runs under.
            return CredentialCache.DefaultCredentials;
        }
    }
}
