/*
 * Progress state tagged with the resource group it counts for; the group is required and the total
 * defaults to zero.
 */
using GartaTro.Cloud.Aws.Collector.Utilities;
using System;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Progress
{
    public class ProgressCollectorState : ProgressState<ProgressCollectorState>
    {
        public ProgressCollectorState(ResourceGroup group, int total = 0) : base(total)
        {
            Guard.ArgumentIsNotNull(group, nameof(group));
            Group = group;
        }

        public ResourceGroup Group { get; }
    }
}
