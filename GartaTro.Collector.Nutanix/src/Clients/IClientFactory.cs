using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Clients
{ 
    /// <summary>
    /// Interface defining methods for interacting with Nutanix API endpoints.
    /// </summary>
    public interface IClientFactory
    {
        /// <summary>
        /// Calls a specified API endpoint asynchronously.
        /// </summary>
        /// <param name="webApiUrl">The URL of the API endpoint.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <param name="queryParams">Optional query parameters to include in the request.</param>
        /// <returns>A task representing the asynchronous operation, which returns an HttpResponseMessage.</returns>
        Task<HttpResponseMessage> CallApiAsync(string webApiUrl, CancellationToken cancellationToken, Dictionary<string, string> queryParams = null);

        /// <summary>
        /// Calls a specified API endpoint asynchronously with pagination.
        /// </summary>
        /// <param name="webApiUrl">The URL of the API endpoint.</param>
        /// <param name="queryParams">Query parameters to include in the request.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <param name="usePageCountPagination">Specifies whether to use page count pagination.</param>
        /// <returns>A task representing the asynchronous operation, which returns a list of JObjects.</returns>
        Task<List<JObject>> CallApiWithPaginationAsync(string webApiUrl, Dictionary<string, string> queryParams, CancellationToken cancellationToken, bool usePageCountPagination = true);
    }
}
