/*
 * Builds per-extension totals from each file's extension, length and compressed-or-encrypted flag.
 * It returns the extension entries and the known categories, each sorted by size.
 */
using GartaTro.AssetType.Dossier.Orchestrator.Models;

using System.Collections.Generic;

namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
    public interface IFileExtensionTable
    {
        void ProcessFileExtension(string extension, long length, bool compressedOrEncrypted);        
        ICollection<GartaTro.AssetType.Dossier.Orchestrator.Models.FileExtension> GetSortedCollectionBySize();
        ICollection<GartaTro.AssetType.Dossier.Orchestrator.Models.KnownFileExtensionCategory> GetSortedKnownCollectionsBySize();

    }
}
