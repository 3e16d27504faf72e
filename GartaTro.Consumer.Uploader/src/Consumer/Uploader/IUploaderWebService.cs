using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Siokit.Common.Interfaces;

namespace GartaTro.Consumer.Uploader
{
    public interface IUploaderWebService
    {
        event OnProgressEvent OnProgress;

        Task UploadAsync(string projectName, string collectorId, string base64EncodedPrivateKey, ISiokitManifestReader siokitManifestReader, PauseToken pauseToken, CancellationToken cancellationToken);
    }
}
