// What the scan of one root path found, as DocumentGenerator turns it into a Path element of
// dossier.xml: totals (DataSummary), the size table, the age tables of the three time stamps, the
// extension table, and the test figures TargetPath copies in when the scan ends. AddFile may be
// called from parallel branches of the walk.
using System;
using System.Collections.ObjectModel;
using GartaTro.Assettype.Dossier.Orchestrator.Collecting;
using GartaTro.AssetType.Dossier.Orchestrator.Models;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Assettype.Dossier.Orchestrator.Data
{
    public class Collection : DataSummary
    {
        private readonly object _tablesLock = new object();
        private readonly TableOfFileBuckets _sizeTable = new TableOfFileBuckets();
        private readonly TablesByFileMeta _created = new TablesByFileMeta();
        private readonly TablesByFileMeta _accessed = new TablesByFileMeta();
        private readonly TablesByFileMeta _written = new TablesByFileMeta();

        public Collection(string path, ITrace logger)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public string Path { get; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public FileExtensionTable ExtensionTable { get; } = new FileExtensionTable();

        public ReadOnlyCollection<BucketOfFilesBySize> SizeBuckets => _sizeTable.SizeBuckets;

        public TimeBucket[] CreatedTimeBuckets => _created.Buckets;

        public TimeBucket[] AccessedTimeBuckets => _accessed.Buckets;

        public TimeBucket[] WrittenTimeBuckets => _written.Buckets;

        public TargetPath.BACKEND_COMPRESSION_TEST_STATUS BackendCompressionTestStatus { get; set; }
        public TargetPath.TEST_FOR_COMPRESSIBILITY_STATUS CompressibilityStatus { get; set; }
        public long CompressedTestSize { get; set; }
        public long CompressibilityTestSize { get; set; }
        public long FilesTestedForCompressibility { get; set; }
        public int MaxTestForCompressibilityErrors { get; set; }
        public int TestForCompressibilityErrors { get; set; }
        public bool TestForDeDup { get; set; }
        public int DeDupErrors { get; set; }
        public long DeDupEstimate { get; set; }
        public long DeDupTestSize { get; set; }
        public long FilesTestedForDeDup { get; set; }
        public int FileErrors { get; set; }
        public int DirectoryErrors { get; set; }

        /// <summary>
        /// Counts one file in the totals and in every table; its ages are taken from now (UTC time stamps).
        /// </summary>
        public void AddFile(long size, DateTime created, DateTime accessed, DateTime written, string extension, bool compressedOrEncrypted)
        {
            AddFile(size, compressedOrEncrypted);

            var now = DateTime.UtcNow;
            lock (_tablesLock)
            {
                _sizeTable.ProcessFileStats(size, compressedOrEncrypted);
                _created.ProcessFileStats(now - created, size, compressedOrEncrypted);
                _accessed.ProcessFileStats(now - accessed, size, compressedOrEncrypted);
                _written.ProcessFileStats(now - written, size, compressedOrEncrypted);
                ExtensionTable.ProcessFileExtension(extension, size, compressedOrEncrypted);
            }
        }
    }
}
