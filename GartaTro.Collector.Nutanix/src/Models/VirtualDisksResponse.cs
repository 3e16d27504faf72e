/*
 * Holds virtual disks and their per-origin stats under the VirtualDisks resource type, registering
 * them as the List and Stats endpoints for serialization.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VirtualDisksResponse : CollectorResponseBase
    {
        public List<JObject> VirtualDisks { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();

        public VirtualDisksResponse() : base(NutanixResourceType.VirtualDisks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualDisks);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// Both list lengths are added with null as zero, so 5 disks and 5 stats give 10.
        /// </summary>
        public override int TotalItems => (VirtualDisks?.Count ?? 0) + (Stats?.Count ?? 0);
    }
}
