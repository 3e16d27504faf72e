/*
 * Groups two raw JSON lists tagged with the EvteToHosts resource type: the host records and their
 * hierarchy entries. CollectEndpoints registers each under its property name, and GetTotalItems
 * adds both list lengths, so 4 hosts and 6 hierarchy entries give 10.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class EvtetoHostResponse : CollectorResponseBase
    {
        public List<JObject> EvtetoHosts { get; set; } = new List<JObject>();

        public List<JObject> EvtetoHierarchy { get; set; } = new List<JObject>();

        public EvtetoHostResponse() : base(RubrikResourceType.EvteToHosts)
        {
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(EvtetoHosts), EvtetoHosts);
            this.EndpointsToSerialize.Add(nameof(EvtetoHierarchy), EvtetoHierarchy);
        }

        public override int GetTotalItems()
        {
            return EvtetoHosts.Count + EvtetoHierarchy.Count;
        }
    }
}
