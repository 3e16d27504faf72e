/*
 * Holds the raw JSON results gathered for remote sites: the site list, snapshots, networks,
 * pending replications and per-origin stats. CollectEndpoints registers each collection under a
 * key for per-endpoint output, and TotalItems adds their sizes.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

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

		public RemoteSitesResponse()
            : base(NutanixResourceType.RemoteSites)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", RemoteSites);
            // The DrSnapshots collection is written under the key "Snapshots".
            EndpointsToSerialize.Add("Snapshots", DrSnapshots);
            EndpointsToSerialize.Add("Networks", Networks);
            EndpointsToSerialize.Add("PendingReplications", PendingReplications);
			EndpointsToSerialize.Add("Stats", Stats);
		}

        /// <summary>
        /// A null collection adds zero. For example, 3 sites, 4 snapshots and nothing else gives 7.
        /// </summary>
        public override int TotalItems => (RemoteSites == null ? 0 : RemoteSites.Count) +
            (DrSnapshots == null ? 0 : DrSnapshots.Count) +
            (Networks == null ? 0 : Networks.Count) +
            (PendingReplications == null ? 0 : PendingReplications.Count) +
			(Stats == null ? 0 : Stats.Count);
	}
}
