/*
 * Contract for fetching one URI as a JSON object while reporting progress and honouring
 * cancellation. The optional flag defaults to true, and what it changes is up to each
 * implementation.
 */
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public interface IKubernetesConnector
    {
        Task<JObject> GetAsync(
            string uri,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken,
            bool optional = true);
    }
}
