/*
 * Carries the chosen SymID, uploaded file paths and working folder for the validation helper.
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
