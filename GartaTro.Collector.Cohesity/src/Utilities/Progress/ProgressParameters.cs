/*
 * Groups a progress reporter, its shared state and a count for passing into Collect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressParameters
    {
        public IProgress<ProgressState> ProgressProvider { get; set; }

        public ProgressState ProgressState { get; set; }

        public int Count { get; set; }
    }
}
