/*
 * Declares an asynchronous writer that packs a manifest reader's files into an output stream,
 * given a collector id and a base64 PEM RSA public key, and reports progress through an event.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DotNetPLog.Siokit.Interfaces
{
    public interface ISiokitWriter
    {
        event OnProgressEvent OnProgress;

        Task WriteToStreamAsync(
            string collectorId,
            string base64PemRsaPublicKey,
            ISiokitManifestReader siokitManifestReader, 
            Stream outputStream,
            CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Receives the completion amount as a double.
    /// </summary>
    public delegate void OnProgressEvent(double percentComplete);
}
