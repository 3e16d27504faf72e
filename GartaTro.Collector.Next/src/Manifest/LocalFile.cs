using System.IO;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Manifest
{
    /// <summary>
    /// This class provides a reference for a local file in the disk. Use this to link files which are already stored in the disk.
    /// The original file will be kept unchanged. this is the most efficient way of storing files in the wrapper
    /// </summary>
    public class LocalFile : ManifestEntryBase
    {
        /// <summary>
        /// The entry name is the file name alone; the folder part of the path is dropped.
        /// </summary>
        public LocalFile(IAssetAdaptorInformation sourceInstance, string existingFilePath, IEntryDataType dataType) : base(sourceInstance, Path.GetFileName(existingFilePath) , dataType)
        {
            // Existence is checked only at construction; if the file is removed later, Size
            // returns zero and reading throws.
            if (!File.Exists(existingFilePath))
            {
                throw new FileNotFoundException($"Specified file {existingFilePath} not found");
            }
            LocalFileName = existingFilePath;
        }
        public LocalFile(IAssetAdaptorInformation sourceInstance, string existingFilePath, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true) : 
            this(sourceInstance, existingFilePath, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {

        }
        public override string LocalFileName { get; }

        /// <summary>
        /// Will not allow to change local filesystem file
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public override Task AddContent(Stream content)
        {
            // Local files are read-only through this entry. The string, JSON and XML overloads end
            // here as well.
            throw new IOException("Not allowed to change local file entry");
        }

        /// <summary>
        /// Will not allow to change local filesystem file
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public override Task AddContent(byte[] content)
        {
            throw new IOException("Not allowed to change local file entry");

        }

        public override Task<Stream> GetContentAsStreamAsync()
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            return Task.FromResult((Stream)new FileStream(LocalFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }
    }
}
