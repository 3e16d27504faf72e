/*
 * Holds a single list of file paths and no other data.
 */
using System.Collections.Generic;
using System.IO.Compression;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxLegacyPerformanceInformation
    {
        public List<string> FilePaths { get; set; }
    }
}
