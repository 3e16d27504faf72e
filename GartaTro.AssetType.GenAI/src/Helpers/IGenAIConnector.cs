/*
 * Defines the two fetches the adaptor makes through its connector, so tests can inject a
 * replacement for GenAIConnector.
 */
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.GenAI.Helpers
{
    public interface IGenAIConnector
    {
        Task<string> FetchItem(string name, CancellationToken cancellationToken);
        Task<JToken> FetchCollection(string name, IProgress<IProgressDetails> progressReport, CancellationToken ct);
    }
}
