/*
 * Holds host objects, their stats and failover cluster objects for the Hosts resource type. Hosts
 * go under the key "List" and the other two under their property names.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class HostsResponse : CollectorResponseBase
    {
        public List<JObject> Hosts { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();
        public List<JObject> FailoverClusters { get; set; } = new List<JObject>();
        public HostsResponse() : base(NutanixResourceType.Hosts) { }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add("List", this.Hosts);
            this.EndpointsToSerialize.Add(nameof(this.Stats), this.Stats);
            this.EndpointsToSerialize.Add(nameof(this.FailoverClusters), this.FailoverClusters);
        }

        /// <summary>
        /// Sums the three lists, with a null list counting as zero; for example, 4 hosts, 4 stats
        /// and 1 failover cluster give 9.
        /// </summary>
        public override int TotalItems => (Hosts == null ? 0 : Hosts.Count) + (Stats?.Count ?? 0) +
                                          (FailoverClusters == null ? 0 : FailoverClusters.Count);
    }
}
