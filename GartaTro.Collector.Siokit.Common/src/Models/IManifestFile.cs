/*
 * Declares one manifest file entry: a way to open its content stream, its name, type, compression
 * option and original size.
 */
using System.IO;
using System.Threading.Tasks;


namespace GartaTro.Collector.Siokit.Common.Models
{
    public interface IManifestFile
    {
        Task<Stream> GetStreamAsync();
        bool ShouldDisposeStream();
        string ManifestFilename { get; }
        string ManifestType { get; }
        CompressionOption CompressionOpt { get; }
        long OriginalFileSize { get; }
        /// <summary>
        /// Offset, length and integrity have setters, unlike the other properties, so they can be
        /// assigned after the entry exists.
        /// </summary>
        long OffsetInSiokit { get; set; }
        long LengthInSiokit { get; set; }
        string Integrity { get; set; }
    }
}
