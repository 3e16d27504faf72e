/*
 * Defines the transport used to reach the endpoint: Connect returns the session details, while Get
 * and Post exchange JSON tokens with a URI, each reporting progress and taking a cancellation
 * token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Compellent.Config;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Compellent.Helper
{
    public interface ICompellentConnector
    {
        Task<JToken> Post(string uri, JToken request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        Task<JToken> Get(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<CompellentConnectionInformation> Connect(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
