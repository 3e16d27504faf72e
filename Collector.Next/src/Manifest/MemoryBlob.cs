using System;
using System.IO;
using System.Threading.Tasks;
using Collector.Next.Interfaces;

namespace Collector.Next.Manifest
{
    /// <summary>
    /// Represents a manifest entry that can used to serialize strings and small amounts of data in an in-memory buffer.
    /// </summary>
    public class MemoryBlob : ManifestEntryBase
    {

        /// <summary>
        /// Creates a manifest entry to store binary data in memory
        /// </summary>
        /// <param name="fileName">File name as would appear in the manifest</param>
        /// <param name="fileType">Manifest type (when the file goes into the manifest)</param>
        /// <param name="fileEncoding">Encoding (if the file goes to serialized backup)</param>
        /// <param name="fileFormat">Format (if the file goes to serialized backup)</param>
        /// <param name="isCompressible">indicates if the file goes into a compressed payload.</param>
        public MemoryBlob(IAssetAdaptorInformation sourceInstance, string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true)
            : this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {
        }

        /// <summary>
        /// contains the file content.
        /// </summary>
        private byte[] _content = new byte[0];

        /// <summary>
        /// Creates a MemoryBlob entry holding its content in memory.
        /// </summary>
        /// <param name="entryDataType"></param>
        public MemoryBlob(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType entryDataType) : base(sourceInstance, fileName, entryDataType)
        { }

        /// <summary>
        /// Gets the content as a stream object.
        /// Memoryblobs return a read-only stream over the in-memory content
        /// </summary>
        /// <returns></returns>
        public override Task<Stream> GetContentAsStreamAsync()
        {
            // Wraps the buffer without copying. It is read-only, so the base AddContent stream
            // overloads cannot write to it, which is why they are overridden here.
            var stream = new MemoryStream(_content, false);
            stream.Seek(0, SeekOrigin.Begin);
            return Task.FromResult((Stream)stream);
        }

        public override async Task AddContent(Stream content)
        {
            //read the content
            var newContent = new byte[content.Length];
            // Length must already be supported, so a non-seekable stream without a known length
            // fails before this point. Content longer than int.MaxValue does not fit in a single
            // blob.
            if (content.CanSeek)
            {
                content.Seek(0, SeekOrigin.Begin);
            }

            // A single ReadAsync call may return fewer bytes than requested, so keep reading until
            // the buffer is full or the stream ends.
            var total = 0;
            while (total < newContent.Length)
            {
                var read = await content.ReadAsync(newContent, total, newContent.Length - total);
                if (read == 0)
                {
                    break;
                }
                total += read;
            }

            await AddContent(newContent);
        }

        public override Task AddContent(byte[] content)
        {
            // The first add copies the caller's array, so later changes the caller
            // makes to it do not show up in the blob.
            if (_content.Length == 0)
            {
                _content = (byte[])content.Clone();
            }
            else
            {
                var oldLength = _content.Length;
                // Each append copies the whole buffer: adding 10 bytes to 100 allocates 110 and
                // copies both parts.
                Array.Resize(ref _content, oldLength + content.Length);
                content.CopyTo(_content, oldLength);
            }

            return Task.FromResult(true);

        }

        public override long Size => _content.Length;
    }
}
