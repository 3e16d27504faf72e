/*
 * Plain data holder grouping a progress reporter, the state it reports and a count.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressParameters
    {
        public IProgress<ProgressState> ProgressProvider { get; set; }

        public ProgressState ProgressState { get; set; }

        public int Count { get; set; }
    }
}
