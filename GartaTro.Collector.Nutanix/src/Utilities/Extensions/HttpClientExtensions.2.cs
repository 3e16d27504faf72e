/*
 * Sends one request whose headers the caller sets on that request message, not on the client's
 * DefaultRequestHeaders, so the defaults of a shared HttpClient stay unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using GartaTro.Collector.Nutanix.Models;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class HttpClientExtensions
    {
        public static async Task<HttpResponseMessage> ThreadSafeCallAsync(this HttpClient @this,
            Uri uri, // uri of the request
            HttpMethod method, //GET, POST, PUT, PATCH, DELETE, etc
            Action<HttpRequestHeaders> beforeRequest, //special callback before request
            CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, uri);
            // The callback runs before sending and must not be null; CredentialManager uses it to
            // add the Basic Authorization header.
            beforeRequest(request.Headers);
            return await @this.SendAsync(request, cancellationToken);
        }
    }
}
