/*
 * Supplies a package's JSON manifest, file list, file count, asset type and total original file
 * size.
 */
using System.Collections.Generic;
using GartaTro.Collector.Siokit.Common.Models;

namespace GartaTro.Collector.Siokit.Common.Interfaces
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
