/*
 * Untagged progress state whose total starts at zero and is set later or passed to
 * IncrementCompleted.
 */
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;

namespace GartaTro.Cloud.Aws.Collector
{
    public class ProgressAwsState : ProgressState<ProgressAwsState>
    {
        public ProgressAwsState() : base(0) { }
    }
}
