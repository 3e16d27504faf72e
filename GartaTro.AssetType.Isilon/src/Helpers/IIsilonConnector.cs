/*
 * Contract for sending JSON requests to the Isilon endpoint. Callers either POST a JObject or GET
 * a URI; each call returns the parsed JSON object, reports progress and honours cancellation.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.Isilon.Helpers
{
	public interface IIsilonConnector
    {
        Task<JObject> PostAsync(string uri, JObject request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
        Task<JObject> GetAsync(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
