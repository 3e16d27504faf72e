/*
 * Declares a Rubrik REST client contract with login and logout calls and two GET calls that hand
 * back raw HTTP responses.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik
{
    /// <summary>
    /// Resource client for Rubrik REST API.
    /// </summary>
    public interface IRubrikConnector
    {
        Task LoginAsync(CancellationToken cancellationToken);

        Task LogoutAsync(CancellationToken cancellationToken);

        /// <summary>
        /// If not given, basePath is /api/v1 and queryParams is null.
        /// </summary>
        Task<HttpResponseMessage> GetAsync(string endpoint, CancellationToken cancellationToken, string basePath = "/api/v1", IDictionary<string, string> queryParams = null);

        /// <summary>
        /// Returns a list of raw responses rather than one, so callers must read each.
        /// </summary>
        Task<List<HttpResponseMessage>> GetWithPaginationAsync(string endpoint, CancellationToken cancellationToken, string basePath = "/api/v1", IDictionary<string, string> queryParams = null);
    }
}
