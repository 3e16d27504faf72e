/*
 * Holds virtual disks and their per-origin stats under the HypervDisks resource type, registering
 * them as the endpoints List and Stats.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class V1VirtualDisksResponse : CollectorResponseBase
    {
        public List<JObject> VirtualDisks { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();

        public V1VirtualDisksResponse() : base(NutanixResourceType.HypervDisks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualDisks);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// Adds both list lengths with null as zero, so 6 disks with 6 stats count as 12.
        /// </summary>
        public override int TotalItems => (VirtualDisks?.Count ?? 0) + (Stats?.Count ?? 0);
    }
}
