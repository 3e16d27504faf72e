/*
 * A set of age-based bucket tables; ProcessFileStats takes each file's age, length and compression
 * flag.
 */
using System;
using System.Collections.ObjectModel;

namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
    public interface ITablesByFileMeta 
    {        
        ReadOnlyCollection<IAgeBasedTableOfFileBuckets> Tables { get; }
        void ProcessFileStats(TimeSpan age, long length, bool compressedOrEncrypted);
    }
}
