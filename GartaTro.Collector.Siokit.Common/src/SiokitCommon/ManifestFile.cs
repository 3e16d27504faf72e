using System.IO;
using System.Threading.Tasks;
using GartaTro.Collector.Siokit.Common.Models;

namespace GartaTro.Collector.Siokit.Common.SiokitCommon
{
    /// <summary>
    /// A manifest file added by path (Filename) or as an open stream (InputStream). A file is
    /// opened when it is read and closed by the caller; a stream belongs to whoever added it and
    /// is only rewound.
    /// </summary>
    public class ManifestFile : IManifestFile
    {
        public string Filename { get; set; }
        public Stream InputStream { get; set; }

        public string ManifestFilename { get; set; }
        public string ManifestType { get; set; }
        public CompressionOption CompressionOpt { get; set; }
        public long OriginalFileSize { get; set; }
        public long OffsetInSiokit { get; set; }
        public long LengthInSiokit { get; set; }
        public string Integrity { get; set; }

        public Task<Stream> GetStreamAsync()
        {
            if (InputStream != null)
            {
                InputStream.Seek(0, SeekOrigin.Begin);
                return Task.FromResult(InputStream);
            }
            return Task.FromResult<Stream>(new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public bool ShouldDisposeStream()
        {
            return InputStream == null;
        }
    }
}
