using System.IO;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Collector.Common.Http
{
    /// <summary>
    /// Every call takes an optional SSL protocol set. SslProtocols.None is the default.
    /// </summary>
    public interface IHttpHandler
    {
        Task<string> GetStringAsync(string uri, SslProtocols sslProtocols = SslProtocols.None);
        Task<Stream> GetStreamAsync(string uri, SslProtocols sslProtocols = SslProtocols.None);

        /// <summary>
        /// Post a message to the specified endpoint.
        /// </summary>
        /// <param name="uri">The URI to update.</param>
        /// <param name="content">The message to post.</param>
        /// <returns>True for success; false otherwise.</returns>
        Task<bool> PostAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None);
        /// <summary>
        /// Post a message to the specified endpoint.
        /// </summary>
        /// <param name="uri">The URI to update.</param>
        /// <param name="content">The message to post.</param>
        Task<HttpResponse> PostVerboseAsync(string uri, HttpContent content, SslProtocols sslProtocols = SslProtocols.None);

        /// <summary>
        /// Decides which status codes count as success. PostAsync reports success or failure as a
        /// bool.
        /// </summary>
        bool IsSuccessStatus(int statusCode);
    }
}
