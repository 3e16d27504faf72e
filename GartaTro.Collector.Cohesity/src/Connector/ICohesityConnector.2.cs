using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Cohesity.Connector
{
    /// <summary>
    /// Connector to the Cohesity API
    /// </summary>
    public interface ICohesityConnector
    {
        /// <summary>
        /// Logs in and gets Access Token
        /// </summary>
        /// <param name="cancellationToken">A cancellation token; lets you stop execution</param>
        /// <returns>A task with no return value</returns>
        Task LoginAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Sends a GET request to the requested endpoint
        /// </summary>
        /// <param name="endpoint">URL</param>
        /// <param name="cancellationToken">A cancellation token; lets you stop execution</param>
        /// <param name="queryParams">GET parameters</param>
        /// <returns>A task returning the response stream</returns>
        Task<Stream> GetAsync(
            string endpoint,
            CancellationToken cancellationToken,
            IDictionary<string, string> queryParams = null);
    }
}
