using System;
using System.IO;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Manifest
{
    /// <summary>
    /// This class provides a way to store raw data (files or byte sequences) into a temporary file in the local file system. The temporary file will exist
    /// until the item is destroyed. Use this to store really large files or data that can not be stored in memory.
    /// </summary>
    public class TempFile : ManifestEntryBase
    {
        public TempFile(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType dataType) : base(sourceInstance, fileName, dataType)
        {
            // Each instance gets a new file name under the system temp folder, so temp files never
            // collide across entries.
            LocalFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ManifestEntry.TempFile." + Guid.NewGuid().ToString() + ".tmp");
        }
        public TempFile(IAssetAdaptorInformation sourceInstance, string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible = true) : 
            this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {

        }
        
        public override string LocalFileName { get; }

        public override Task<Stream> GetContentAsStreamAsync()
        {
            // OpenOrCreate makes the file on first access, so a TempFile with nothing added reads
            // as empty instead of throwing.
            return Task.FromResult((Stream)new FileStream(LocalFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan));
        }

        /// <summary>
        /// Explicitly deletes the current temp file. 
        /// </summary>
        public void DeleteTempFile()
        {
            // Deletion failures are logged, not thrown, because this also runs from the finalizer.
            if (File.Exists(this.LocalFileName))
            {
                try
                {
                    File.Delete(this.LocalFileName);
                }
                catch (Exception ex)
                {
                    this.Trace.Warn("Unable to delete temporary File "+LocalFileName, ex);

                }
            }
        }

        /// <summary>
        /// Finalizer will delete the temporary file if it exists
        /// </summary>
        ~TempFile()
        {
            // Runs only at garbage collection, so the file can remain on disk well after the entry
            // is no longer used; DeleteTempFile removes it straight away.
            DeleteTempFile();
        }
    }
}
