/*
 * Collects four raw JSON lists for the Hosts resource type: summaries, full host data, volume
 * summaries and hierarchy entries. Each list starts empty, so counting never meets null.
 * GetTotalItems sums all four lengths, and CollectEndpoints registers each under its own property
 * name for per-endpoint export.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class HostsResponse : CollectorResponseBase
    {
        public List<JObject> HostSummaryData { get; set; } = new List<JObject>();

        public List<JObject> HostsData { get; set; } = new List<JObject>();

        public List<JObject> HostVolumeSummaryData { get; set; } = new List<JObject>();

        public List<JObject> HostsHierarchyData { get; set; } = new List<JObject>();

        public HostsResponse() : base(RubrikResourceType.Hosts)
        {
        }

        public override int GetTotalItems()
        {
            // For example, 2 summaries, 5 volume summaries, 3 hosts and 1 hierarchy entry give 11.
            return HostSummaryData.Count + HostVolumeSummaryData.Count + HostsData.Count + HostsHierarchyData.Count;
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(HostSummaryData), HostSummaryData);
            this.EndpointsToSerialize.Add(nameof(HostVolumeSummaryData), HostVolumeSummaryData);
            this.EndpointsToSerialize.Add(nameof(HostsData), HostsData);
            this.EndpointsToSerialize.Add(nameof(HostsHierarchyData), HostsHierarchyData);
        }
    }
}
