/*
 * Contract for reaching an Isilon host asynchronously: post a JSON request to a URI, or get a URI,
 * each yielding a JSON object and taking a progress reporter and a cancellation token.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.Isilon.Helpers
{
    public interface IIsilonConnector
    {
        Task<JObject> PostAsync (string uri, JObject request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);

        Task<JObject> GetAsync (string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
