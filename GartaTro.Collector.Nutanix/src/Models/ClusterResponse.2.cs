/*
 * Holds the cluster details, rackable units and stats for the Cluster resource type and registers
 * each under its property name for serialization. CollectEndpoints uses Dictionary.Add, so a
 * second call throws on the duplicate keys.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class ClusterResponse : CollectorResponseBase
    {
        public JObject Information { get; set; } = new JObject();
        public List<JObject> RackableUnits { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();

        public ClusterResponse() : base(NutanixResourceType.Cluster) { }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(this.Information), this.Information);
            this.EndpointsToSerialize.Add(nameof(this.RackableUnits), this.RackableUnits);
            this.EndpointsToSerialize.Add(nameof(this.Stats), this.Stats);
        }

        public override int TotalItems
        {
            get
            {
                // The Information object counts as one item when it has any property; for example,
                // filled info, 3 units and 2 stats give 6.
                var totalInfo = this.Information.Count > 0 ? 1 : 0;
                return totalInfo + this.RackableUnits.Count + (this.Stats?.Count ?? 0);
            }
        }
    }
}
