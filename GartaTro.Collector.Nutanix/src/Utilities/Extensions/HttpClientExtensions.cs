/*
 * Sends one request built fresh for each call. The callback sets headers on that request rather
 * than on the client's defaults, so parallel calls through a shared client do not overwrite each
 * other's headers.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;

[ExcludeFromCodeCoverage]
public static class HttpClientExtensions
{
    public static async Task<HttpResponseMessage> ThreadSafeCallAsync(this HttpClient @this, Uri uri, HttpMethod method, Action<HttpRequestHeaders> beforeRequest, CancellationToken cancellationToken)
    {
        var request = new HttpRequestMessage(method, uri);
        beforeRequest(request.Headers);
        return await @this.SendAsync(request, cancellationToken);
    }
}
