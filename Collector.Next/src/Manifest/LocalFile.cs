using System.IO;
using System.Threading.Tasks;
using Collector.Next.Interfaces;

namespace Collector.Next.Manifest
{
    /// <summary>
    /// Represents a manifest entry that can used to represent a local file path that requires collecting and is potentially too large to fit into memory.
    /// </summary>
    public class LocalFile : ManifestEntryBase
    {
        /// <summary>
        /// The entry name is the file name without its directories. The base constructor runs
        /// before the existence check, so its trace line is written even when the file is missing.
        /// </summary>
        public LocalFile(IAssetAdaptorInformation sourceInstance, string existingFilePath, IEntryDataType dataType) : base(sourceInstance, Path.GetFileName(existingFilePath), dataType)
        {
            if (!File.Exists(existingFilePath))
            {
                throw new FileNotFoundException("Specified file " + existingFilePath + " not found");
            }

            // Keeps the full path, which is later reopened on every stream request.
            LocalFileName = existingFilePath;
        }

        public LocalFile(IAssetAdaptorInformation sourceInstance, string existingFilePath, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true)
            : this(sourceInstance, existingFilePath, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        { }

        public override string LocalFileName { get; }

        /// <summary>
        /// Local files are static and cannot be written to.
        /// </summary>
        public override Task AddContent(Stream content) { throw new IOException("Not allowed to change local file entry"); }

        public override Task AddContent(byte[] content) { throw new IOException("Not allowed to change local file entry"); }

        /// <summary>
        /// Gets the content as a stream object.
        /// LocalFiles return a FileStream opened in Binary mode for reading
        /// </summary>
        /// <returns></returns>
        public override Task<Stream> GetContentAsStreamAsync()
        {
            // Opens a new handle on every call, so each caller must dispose it. ReadWrite sharing
            // allows reading a file that another process is still writing.
            return Task.FromResult((Stream)new FileStream(LocalFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }
    }
}
