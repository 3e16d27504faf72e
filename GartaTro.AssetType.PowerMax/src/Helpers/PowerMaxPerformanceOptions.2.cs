/*
 * Performance query inputs: SIDs to keep, look-back span, ZIP to read, and whether matching
 * entries are copied out, true by default.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxPerformanceOptions
    {
        public IEnumerable<string> SelectedSymIds { get; set; }
        public TimeSpan PerformanceDuration { get; set; }
        public string ZipFile { get; set; }
        public bool AreZipFilesRequired { get; set; } = true;
    }
}
