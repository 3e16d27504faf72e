/*
 * Declares the package writer contract: an async write of a manifest reader's files to an output
 * stream, with a progress event carrying percent complete.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Siokit.Common.Interfaces
{
    public delegate void OnProgressEvent(double percentComplete);

    public interface ISiokitWriter
    {
        event OnProgressEvent OnProgress;
        Task WriteToStreamAsync(string collectorId, string base64PemRsaPublicKey, ISiokitManifestReader siokitManifestReader, Stream outputStream, CancellationToken cancellationToken = default(CancellationToken));
    }
}
