/*
 * Stores job monitoring results: the job list, per-type summaries as a list, and the per-state
 * summary as a single JSON object. All three are registered as endpoints under their property
 * names.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class JobMonitoringResponse : CollectorResponseBase
    {
        public List<JObject> Jobs { get; set; } = new List<JObject>();

        public List<JObject> JobsSummaryByType { get; set; } = new List<JObject>();

        public JObject JobsSummaryByState { get; set; } = new JObject();

        public JobMonitoringResponse() : base(RubrikResourceType.JobMonitoring)
        {
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(Jobs), Jobs);
            this.EndpointsToSerialize.Add(nameof(JobsSummaryByType), JobsSummaryByType);
            this.EndpointsToSerialize.Add(nameof(JobsSummaryByState), JobsSummaryByState);
        }

        public override int GetTotalItems()
        {
            // The state summary counts as one item when it has any property and zero when empty; 3
            // jobs, 2 type rows and a non-empty state object give 6.
            return this.Jobs.Count + this.JobsSummaryByType.Count + (this.JobsSummaryByState.Count > 0 ? 1 : 0);
        }
    }
}
