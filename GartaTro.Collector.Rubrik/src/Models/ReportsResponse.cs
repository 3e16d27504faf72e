/*
 * Carries two compliance summaries for the Reports resource type, each a single JSON object rather
 * than a list. Each object counts as one item only when it has at least one property, so the total
 * ranges from 0 to 2. Both are exported under their property names.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class ReportsResponse : CollectorResponseBase
    {
        public JObject ComplianceSummary { get; set; } = new JObject();

        public JObject ComplianceSummarySla { get; set; } = new JObject();

        public ReportsResponse() : base(RubrikResourceType.Reports)
        {
        }

        public override int GetTotalItems()
        {
            return (this.ComplianceSummary.Count > 0 ? 1 : 0) + (this.ComplianceSummarySla.Count > 0 ? 1 : 0);
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(this.ComplianceSummary), this.ComplianceSummary);
            this.EndpointsToSerialize.Add(nameof(this.ComplianceSummarySla), this.ComplianceSummarySla);
        }
    }
}
