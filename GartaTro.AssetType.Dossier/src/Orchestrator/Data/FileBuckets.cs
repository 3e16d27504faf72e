// The size and age tables that a path's files are counted in for the dossier (BySize, ByCreated,
// ByAccessed, ByModified). Not thread-safe on their own: Collection updates them under its lock.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GartaTro.AssetType.Dossier.Orchestrator.Interfaces;
using GartaTro.AssetType.Dossier.Orchestrator.Models;

namespace GartaTro.Assettype.Dossier.Orchestrator.Data
{
    /// <summary>
    /// Counters of all files plus one bucket per size band; a file counts in the first bucket whose
    /// MaxFileSize is at least its length (4 KiB, 16 KiB, ... 1 TiB, then every larger file).
    /// </summary>
    public class TableOfFileBuckets : FileSummaryCounters, ITableOfFileBuckets
    {
        private static readonly long[] MaxFileSizes =
        {
            4L << 10, 16L << 10, 64L << 10, 256L << 10, 1L << 20, 4L << 20, 16L << 20, 64L << 20,
            256L << 20, 1L << 30, 4L << 30, 16L << 30, 64L << 30, 256L << 30, 1L << 40, long.MaxValue
        };

        public TableOfFileBuckets()
        {
            SizeBuckets = Array.AsReadOnly(MaxFileSizes.Select(size => new BucketOfFilesBySize(size)).ToArray());
        }

        public FileSummaryCounters Counters => this;

        public ReadOnlyCollection<BucketOfFilesBySize> SizeBuckets { get; }

        public void ProcessFileStats(long length, bool compressedOrEncrypted)
        {
            AddFile(length, compressedOrEncrypted);
            SizeBuckets.First(bucket => length <= bucket.MaxFileSize).AddFile(length, compressedOrEncrypted);
        }
    }

    /// <summary>
    /// The size table of the files of one age band: those no older than Past (and older than the band before).
    /// </summary>
    public class TimeBucket : TableOfFileBuckets, IAgeBasedTableOfFileBuckets
    {
        public TimeBucket(TimeSpan past)
        {
            Past = past;
        }

        public TimeSpan Past { get; }
    }

    /// <summary>
    /// The age bands of one time stamp (created, last accessed or last written): 1 day, 1 week, 30 days,
    /// 90 days, 180 days, 1 to 3 years, 5 and 10 years. Files older than every band count in the oldest.
    /// </summary>
    public class TablesByFileMeta : ITablesByFileMeta
    {
        private static readonly int[] AgesInDays = { 1, 7, 30, 90, 180, 365, 730, 1095, 1825, 3650 };

        public TablesByFileMeta()
        {
            Buckets = AgesInDays.Select(days => new TimeBucket(TimeSpan.FromDays(days))).ToArray();
            Tables = Array.AsReadOnly<IAgeBasedTableOfFileBuckets>(Buckets);
        }

        public TimeBucket[] Buckets { get; }

        public ReadOnlyCollection<IAgeBasedTableOfFileBuckets> Tables { get; }

        public void ProcessFileStats(TimeSpan age, long length, bool compressedOrEncrypted)
        {
            (Buckets.FirstOrDefault(bucket => age <= bucket.Past) ?? Buckets.Last()).ProcessFileStats(length, compressedOrEncrypted);
        }
    }
}
