/*
 * Declares read access to a SIOKIT manifest: its JSON text, its file entries and their count, the
 * files' total original size, and an asset type.
 */
using DotNetPLog.Siokit.Models;
using System.Collections.Generic;

namespace DotNetPLog.Siokit.Interfaces
{
    public interface ISiokitManifestReader
    {
        string GetJsonManifest();
        long GetOriginalSizeOfFiles();
        IEnumerable<IManifestFile> GetManifestFiles();
        int GetCountOfFiles();
        string GetAssetType();
    }
}
