using System.IO;

using System.Threading.Tasks;

using Collector.Next.Interfaces;

namespace Collector.Next.Manifest
{
   
    /// <summary>
    /// Defines a TempFile as a class containing information about a temporary file, including its name, type, encoding, format, and compression.
    /// </summary>
    public class TempFile : ManifestEntryBase
    {
        /// <summary>
        /// Constructs a new instance of the TempFile class, representing a temporary file in the manifest.
        /// </summary>
        /// <param name="sourceInstance">The instance of the asset adaptor that this temporary file belongs to.</param>
        /// <param name="fileName">The name of the temporary file.</param>
        /// <param name="dataType">The data type of the temporary file.</param>
        public TempFile(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType dataType)
            : base(sourceInstance, fileName, dataType)
        {
            // The backing file name is unique per instance and unrelated to fileName, so two
            // entries with the same display name never share a temp file.
            LocalFileName = Path.Combine(Path.GetTempPath(), "ManifestEntry.TempFile." + System.Guid.NewGuid().ToString() + ".tmp");
        }
        
        /// <summary>
        /// Constructs a new instance of the TempFile class, representing a temporary file in the manifest.
        /// </summary>
        /// <param name="sourceInstance">The instance of the asset adaptor that this temporary file belongs to.</param>
        /// <param name="fileName">The name of the temporary file.</param>
        /// <param name="fileType">A string describing the general type of the temporary file.</param>
        /// <param name="fileEncoding">The encoding type of the temporary file.</param>
        /// <param name="fileFormat">The format of the temporary file.</param>
        /// <param name="isCompressible">A boolean value determining whether or not the temporary file is compressible.</param>
        public TempFile(IAssetAdaptorInformation sourceInstance, string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true)
            : this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {
        }

        /// <summary>
        /// Get a string containing the full path of the local temp file.
        /// </summary>
        public override string LocalFileName { get; }

        /// <summary>
        /// Get a <see cref="Stream"/> containing the contents of the content of this Manifest Entry.
        /// </summary>
        /// <returns>A <see cref="Stream"/> containing the contents of this Manifest Entry.</returns>
        public override Task<Stream> GetContentAsStreamAsync()
        {
            // OpenOrCreate means a read before anything was written creates and returns an empty
            // file rather than failing. The caller owns the returned stream and must dispose it,
            // or the later delete can fail while the file is still open.
            return Task.FromResult(new FileStream(
                    LocalFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096,
                    FileOptions.Asynchronous | FileOptions.SequentialScan) as Stream);
        }

        /// <summary>
        /// Deletes the backing temp file for an instance of a <see cref="TempFile"/> class.
        /// </summary>
        public void DeleteTempFile()
        {
            // Missing files are skipped, so calling this more than once, or after the file was
            // never created, is harmless.
            if (File.Exists(LocalFileName))
            {
                try
                {
                    File.Delete(LocalFileName);
                }
                catch (System.Exception e)
                {
                    // A failed delete is only logged, because this also runs from the finalizer,
                    // where an escaping exception would end the process.
                    Trace.Warn("Unable to delete temporary File " + LocalFileName, e);
                }
            }
        }

        /// <summary>
        /// TempFile class destructor, the destructor will call the DeleteTempFile method to remove the backup file from the file system upon object finalization.
        /// </summary>
        ~TempFile()
        {
            // The finalizer is a fallback only; the file stays on disk until the garbage collector
            // finalizes this object unless DeleteTempFile is called first.
            DeleteTempFile();
        }
    }
}
