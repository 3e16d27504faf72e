/*
 * Adds each file's length and compressed-or-encrypted flag into summary counters and a read-only
 * list of size buckets, one ProcessFileStats call per file.
 */
using GartaTro.AssetType.Dossier.Orchestrator.Models;

using System.Collections.ObjectModel;

namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
    public interface ITableOfFileBuckets
    {        

        FileSummaryCounters Counters { get; }

        ReadOnlyCollection<BucketOfFilesBySize> SizeBuckets { get; }

        void ProcessFileStats(long length, bool compressedOrEncrypted);
        
    }
}
