/*
 * Bundles a progress reporter, a ProgressState and a count so they can travel through one call.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressParameters
    {
        public IProgress<ProgressState> ProgressProvider { get; set; }
        public ProgressState ProgressState { get; set; }
        public int Count { get; set; }
    }
}
