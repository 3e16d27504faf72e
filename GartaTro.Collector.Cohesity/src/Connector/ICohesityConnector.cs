/*
 * Declares the two connector operations the collectors rely on: obtaining a token, and fetching an
 * endpoint's JSON body as a stream, optionally with query parameters.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Cohesity.Connector
{
    public interface ICohesityConnector
    {
        Task LoginAsync(CancellationToken cancellationToken);

        Task<Stream> GetAsync(string endpoint, CancellationToken cancellationToken, IDictionary<string, string> queryParams = null);
    }
}
