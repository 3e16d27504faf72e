/*
 * Holds the SLA domain records as raw JSON objects under the SlaDomains resource type; the item
 * count is the list length, and the list is exported under its property name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class SlaDomainsResponse : CollectorResponseBase
    {
        public List<JObject> SlaDomains { get; set; } = new List<JObject>();

        public SlaDomainsResponse() : base(RubrikResourceType.SlaDomains)
        {
        }

        public override int GetTotalItems()
        {
            return SlaDomains.Count;
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(SlaDomains), SlaDomains);
        }
    }
}
