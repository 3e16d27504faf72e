/*
 * Describes a component that checks stored credentials asynchronously and supplies the
 * HttpClientHandler the API clients build their HttpClient on.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix
{
    /// <summary>
    /// Defines methods for validating credentials and obtaining an HTTP client handler.
    /// </summary>
    public interface ICredentialManager
    {
        Task<bool> ValidateCredentials(CancellationToken cancellationToken);
        HttpClientHandler GetClientHandler();
    }
}
