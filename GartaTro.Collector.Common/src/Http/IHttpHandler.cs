using System.IO;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Http;

/// <summary>
/// HTTP calls taking the TLS protocols to allow; None leaves the choice to the system default.
/// </summary>
public interface IHttpHandler
{
    public Task<string> GetStringAsync(string uri, SslProtocols sslProtocols = SslProtocols.None);
    public Task<Stream> GetStreamAsync(string uri, SslProtocols sslProtocols = SslProtocols.None);
    public Task<bool> PostAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None);
    /// <summary>
    /// Performs a POST request to the specified URI and provides a verbose response with details, such as HTTP status code and headers.
    /// </summary>
    /// <param name="uri">The target URI for the POST request.</param>
    /// <param name="content">The body of the request, containing the data being sent.</param>
    /// <param name="sslProtocols">The SSL/TLS protocols to support for secure connections. Defaults to <see cref="SslProtocols.None"/>.</param>
    /// <returns>An <see cref="HttpResponse"/> object containing the response details, including status code, headers, and data.</returns>
    public Task<HttpResponse> PostVerboseAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None);

    /// <summary>
    /// Determines if a given HTTP status code represents a successful response.
    /// </summary>
    /// <param name="statusCode">The HTTP status code to evaluate.</param>
    /// <returns>True if the status code indicates success; otherwise, false.</returns>
    public bool IsSuccessStatus(int statusCode);
}
