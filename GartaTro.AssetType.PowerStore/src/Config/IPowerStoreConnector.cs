using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.PowerStore.Config
{
    /// <summary>
    /// The REST calls the adaptor makes: a GET, and a POST of a JSON body; each gives the response
    /// stream and whether it was the last page.
    /// </summary>
    public interface IPowerStoreConnector
    {
        Task<PowerStoreConnectorPagesResult> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);

        Task<PowerStoreConnectorPagesResult> GetResponseStreamAsync<T>(string uri, T postData, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);
    }
}
