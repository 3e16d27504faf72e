/*
 * Options for a configuration-and-performance gather: chosen SIDs, performance ZIP paths, and a
 * look-back span that defaults to seven days.
 */
using GartaTro.AssetType.PowerMax.Helpers;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Config
{
    public class PowerMaxGatherOptions
    {
        public IEnumerable<string> SelectedSids { get; set; }
        public IEnumerable<string> PerformanceFiles { get; set; }
        public TimeSpan PerformanceDuration { get; set; } = TimeSpan.FromDays(7);
    }
}
