/*
 * Progress state for a single region: the region name is fixed at construction and the count
 * starts at the given total.
 */
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;

namespace GartaTro.Cloud.Aws.Collector
{
    public class ProgressAwsRegionState : ProgressState<ProgressAwsRegionState>
    {
        public ProgressAwsRegionState(int total, string region) : base(total)
        {
            Region = region;
        }

        public string Region { get; }
    }
}
