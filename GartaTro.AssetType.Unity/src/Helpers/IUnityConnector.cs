using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Unity.Config;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.Unity.Helpers
{
    /// <summary>
    /// The REST calls the adaptor makes on a Unity array.
    /// </summary>
    public interface IUnityConnector : IDisposable
    {
        Task Authenticate(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);

        Task<UnityResponse> GetResponseAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool ignoreUnprocessableContent = false);

        Task<Stream> GetResponseStreamAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
    }
}
