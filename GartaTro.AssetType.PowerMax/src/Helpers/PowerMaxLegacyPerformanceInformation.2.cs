/*
 * Result of the legacy performance query: the validated performance file paths.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxLegacyPerformanceInformation
    {
        public List<string> FilePaths { get; set; }
    }
}
