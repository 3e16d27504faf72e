/*
 * Settings for a performance collection; AreZipFilesRequired is true unless a caller sets it
 * otherwise.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxPerformanceOptions
    {
        public bool AreZipFilesRequired { get; set; } = true;

        public IEnumerable<string> SelectedSymIds { get; set; }

        public TimeSpan PerformanceDuration { get; set; }

        public string ZipFile { get; set; }
    }
}
