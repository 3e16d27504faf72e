using System.IO;
using System.Threading.Tasks;

namespace DotNetPLog.Siokit.Models
{
    /// <summary>
    /// One file listed in a manifest, with its stored placement and hash.
    /// </summary>
    public interface IManifestFile
    {
        string ManifestFilename { get; }
        string ManifestType { get; }
        CompressionOption CompressionOpt { get; }
        /// <summary>
        /// Size before any compression, which can differ from LengthInSiokit.
        /// </summary>
        long OriginalFileSize { get; }
        /// <summary>
        /// Whether the caller should dispose the returned stream is given by ShouldDisposeStream.
        /// </summary>
        Task<Stream> GetStreamAsync();
        bool ShouldDisposeStream();

        /// <summary>
        /// During reading this is the offset of the manifest file when it was stored in the SIOKIT,
        /// during writing it is the offset into <see cref="MemoryStream"/>.
        /// </summary>
        long OffsetInSiokit { get; set; }

        /// <summary>
        /// During reading this is the length of the manifest file when it was stored in the SIOKIT,  
        /// during writing it is the length in the <see cref="MemoryStream"/>.
        /// </summary>
        long LengthInSiokit { get; set; }

        /// <summary>
        /// During reading this is the SHA3-256 hash of the manifest file when it was stored in the SIOKIT.
        /// During writing it is un-used.
        /// </summary>
        string Integrity { get; set; }
    }
}
