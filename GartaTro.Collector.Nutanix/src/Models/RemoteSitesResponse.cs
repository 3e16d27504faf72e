/*
 * Keeps remote sites with their snapshots, networks, pending replications and per-origin stats,
 * registering each as its own endpoint. The item count adds all five lists together, treating any
 * null list as empty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class RemoteSitesResponse : CollectorResponseBase
    {
        public List<JObject> RemoteSites { get; set; } = new List<JObject>();
        public List<JObject> DrSnapshots { get; set; } = new List<JObject>();
        public List<JObject> Networks { get; set; } = new List<JObject>();
        public List<JObject> PendingReplications { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();

        public RemoteSitesResponse() : base(NutanixResourceType.RemoteSites) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", RemoteSites);
            // DrSnapshots is published under the endpoint key Snapshots.
            EndpointsToSerialize.Add("Snapshots", DrSnapshots);
            EndpointsToSerialize.Add("Networks", Networks);
            EndpointsToSerialize.Add("PendingReplications", PendingReplications);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// For example 2 sites, 4 snapshots, 1 network, no pending replications and 2 stats give 9.
        /// </summary>
        public override int TotalItems => (RemoteSites?.Count ?? 0)
                                              + (DrSnapshots?.Count ?? 0)
                                              + (Networks?.Count ?? 0)
                                              + (PendingReplications?.Count ?? 0)
                                              + (Stats?.Count ?? 0);
    }
}
