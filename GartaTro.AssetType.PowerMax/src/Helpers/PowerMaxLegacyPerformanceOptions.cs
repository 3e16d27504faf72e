/*
 * Bundles the three arguments GetValidPowerMaxLegacyPerfFiles takes: the chosen ID, the input
 * paths and the folder.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxLegacyPerformanceOptions
    {
        public string SelectedSymId { get; set; }
        public List<string> FilePaths { get; set; }
        public string FolderPath { get; set; }
    }
}
