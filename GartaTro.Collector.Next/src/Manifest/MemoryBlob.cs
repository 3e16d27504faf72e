using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Manifest
{
    /// <summary>
    /// This class provides a way to store a raw file (byte sequence) in memory. Use this for files which are small enough to be kept in memory, and which do not
    /// need to be stored in a physical disk or device
    /// </summary>
    public class MemoryBlob : ManifestEntryBase
    {
        /// <summary>
        /// Compressible by default, like the other entry types.
        /// </summary>
        public MemoryBlob(IAssetAdaptorInformation sourceInstance, string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true) : 
            this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {

        }
        /// <summary>
        /// constructor for this landmark. The file name can be the same name as the actual file, or can be translated as whatever we need in the target wrapper
        /// </summary>
        /// <param name="sourceInstance">object of the asset that is gathering/attaching this file to the wrapper</param>
        /// <param name="fileName">name of the file that will be expected when accessing the wrapper</param>
        /// <param name="entryDataType">result Entry Data Type</param>
        public MemoryBlob(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType entryDataType) : base(sourceInstance, fileName, entryDataType)
        {
            
        }

        /// <summary>
        /// Starts empty, so a new blob reads as zero bytes.
        /// </summary>
        byte[] _content = new byte[] { };

        public override Task<Stream> GetContentAsStreamAsync()
        {
            // The stream is read-only over the live buffer; writes through it fail, which is why
            // both AddContent overloads are overridden here.
            var ms = new MemoryStream(_content, false);
            ms.Seek(0L, SeekOrigin.Begin);
            return Task.FromResult((Stream)ms);
        }

        public override async Task AddContent(Stream content)
        {
            // Needs a stream that reports Length; the whole stream is buffered in one array, so
            // its size must fit in an int.
            var newContent = new byte[content.Length];
            if (content.CanSeek) content.Seek(0, SeekOrigin.Begin);
            // A single ReadAsync call may return fewer bytes than requested, so reading goes on
            // until the buffer is full or the stream ends.
            await content.ReadAtLeastAsync(newContent, newContent.Length, false);
            await AddContent(newContent);
        }

        public override Task AddContent(byte[] content)
        {
            if (_content.Length == 0)
            {
                // The first array is copied, so later changes to the caller's array do not show
                // up in the blob.
                _content = (byte[])content.Clone();
            }
            else
            {
                var pos = _content.Length;
                // Grows the buffer and copies the new bytes after the old end; 10 stored bytes
                // plus 5 added gives 15, with the new bytes at offset 10.
                System.Array.Resize(ref _content, _content.Length + content.Length);
                content.CopyTo(_content, pos);
            }
            return Task.FromResult(true);
        }
        /// <summary>
        /// Overrides the file-based Size because a blob has no local file.
        /// </summary>
        public override long Size => _content.Length;
    }
}
