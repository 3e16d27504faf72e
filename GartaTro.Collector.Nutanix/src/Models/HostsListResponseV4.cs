/*
 * Holds the V4 host list plus per-key host statistics, and turns each into its own endpoint: the
 * list under ListV4 and every statistics entry under a key derived from its dictionary key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class HostsListResponseV4 : CollectorResponseBase
    {
        public List<JObject> Hosts { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> HostsStats { get; set; } = new Dictionary<string, JObject>();

        public HostsListResponseV4() : base(NutanixResourceType.Hosts) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ListV4", Hosts);

            foreach (var stat in HostsStats)
            {
                // Each dictionary entry becomes a separate endpoint, so a stats key of abc yields
                // the endpoint StatsV4-abc.
                EndpointsToSerialize.Add("StatsV4-" + stat.Key, stat.Value);
            }
        }

        /// <summary>
        /// Reports zero however many hosts or stats are held, so it adds nothing to the aggregate
        /// count.
        /// </summary>
        public override int TotalItems => 0;
    }
}
