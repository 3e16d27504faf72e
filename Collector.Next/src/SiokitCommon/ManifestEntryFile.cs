/*
 * Adapts a manifest entry to the Siokit IManifestFile shape. The constructor copies the entry's
 * type, name and size, and picks GZip for compressible entries, adding ".gz" to the name in that
 * case. Offset, length and integrity start unset and stay writable for later filling. Content is
 * fetched from the entry on each GetStreamAsync call, and ShouldDisposeStream tells the caller to
 * dispose it.
 */
using System.IO;
using System.Threading.Tasks;
using Collector.Next.Interfaces;
using DotNetPLog.Siokit.Models;

namespace Collector.Next.SiokitCommon
{
    public class ManifestEntryFile : IManifestFile
    {
        private readonly IManifestEntryConsumable _manifestEntry;

        public string ManifestFilename { get; private set; }
        public string ManifestType { get; private set; }
        public CompressionOption CompressionOpt { get; private set; }
        public long OriginalFileSize { get; set; }
        public long OffsetInSiokit { get; set; }
        public long LengthInSiokit { get; set; }
        public string Integrity { get; set; }

        public ManifestEntryFile(IManifestEntryConsumable manifestEntry)
        {
            _manifestEntry = manifestEntry;

            ManifestType = _manifestEntry.FileType;
            CompressionOpt = _manifestEntry.IsCompressible ? CompressionOption.GZip : CompressionOption.None;
            ManifestFilename = SetManifestFileName(_manifestEntry.Name, CompressionOpt);

            // Size is taken once here, so content added to the entry afterwards is not reflected.
            OriginalFileSize = _manifestEntry.Size;
        }

        /// <summary>
        /// "a.log" with GZip gives "a.log.gz"; "a.gz" stays as is. EndsWith is case-sensitive, so
        /// "a.GZ" still gets ".gz" appended.
        /// </summary>
        private string SetManifestFileName(string fileName, CompressionOption compressionOption)
        {
            if (compressionOption == CompressionOption.GZip && !fileName.EndsWith(".gz"))
            {
                return fileName + ".gz";
            }
            return fileName;
        }

        public async Task<Stream> GetStreamAsync()
        {
            return await _manifestEntry.GetContentAsStreamAsync();
        }

        public bool ShouldDisposeStream()
        {
            return true;
        }
    }
}
