/*
 * Answers whether an absolute URL responds successfully. It tries a HEAD request first and sends a
 * GET only when the server rejects HEAD with 405. Null, empty and relative inputs give false
 * without a request, and any exception, timeouts included, is logged and reported as false rather
 * than thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.Helpers;

namespace GartaTro.GenAI.Helpers.Impl
{
    public class HttpHelper : IHttpHelper
    {
        private readonly ITrace _logger;

        /// <summary>
        /// Each HttpHelper owns one client. The 10-second timeout applies to each request, so the
        /// HEAD-then-GET path can take up to about 20 seconds.
        /// </summary>
        private readonly HttpClient HttpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        public HttpHelper(ITrace trace)
        {
            _logger = trace;
        }

        public async Task<bool> IsUrlAccessibleAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            if (!Uri.TryCreate(url, UriKind.Absolute, out _)) return false;

            try
            {
                using (var headRequest = new HttpRequestMessage(HttpMethod.Head, url))
                {
                    // ResponseHeadersRead completes once headers arrive, so no body is downloaded
                    // just to read the status. Example: 405 to HEAD and 200 to GET gives true,
                    // while 404 to HEAD gives false with no GET.
                    using (var response = await HttpClient.SendAsync(headRequest, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode) return true;

                        if (response.StatusCode == HttpStatusCode.MethodNotAllowed)
                        {
                            using (var getRequest = new HttpRequestMessage(HttpMethod.Get, url))
                            using (var getResponse = await HttpClient.SendAsync(getRequest, HttpCompletionOption.ResponseHeadersRead))
                            {
                                return getResponse.IsSuccessStatusCode;
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in [{nameof(IsUrlAccessibleAsync)}]: {e.Message}", e);
                return false;
            }
        }
    }
}
