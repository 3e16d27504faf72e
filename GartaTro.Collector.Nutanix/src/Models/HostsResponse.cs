/*
 * Collects the host list, per-origin Stats and failover cluster objects, exposing each as a
 * separate endpoint named List, Stats and FailoverClusters for serialization.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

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
            EndpointsToSerialize.Add("List", Hosts);
            EndpointsToSerialize.Add("Stats", Stats);
            EndpointsToSerialize.Add("FailoverClusters", FailoverClusters);
        }

        /// <summary>
        /// Sums the three lists and treats a null list as empty; for example 4 hosts, 4 stats and 1
        /// failover cluster give 9.
        /// </summary>
        public override int TotalItems => (Hosts?.Count ?? 0) + (Stats?.Count ?? 0) + (FailoverClusters?.Count ?? 0);
    }
}
