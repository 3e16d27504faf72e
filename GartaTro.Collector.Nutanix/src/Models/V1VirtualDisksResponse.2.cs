/*
 * Holds the raw JSON virtual disk list and its per-origin stats under the HypervDisks resource
 * type. CollectEndpoints registers both for per-endpoint output, and TotalItems adds their sizes.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class V1VirtualDisksResponse : CollectorResponseBase
    {
        public List<JObject> VirtualDisks { get; set; } = new List<JObject>();

        public List<Stats> Stats { get; set; } = new List<Stats>();

        public V1VirtualDisksResponse()
            : base(NutanixResourceType.HypervDisks)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualDisks);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// For example, 4 disks with 4 stats entries gives 8, and a null list adds zero.
        /// </summary>
        public override int TotalItems => (VirtualDisks == null ? 0 : VirtualDisks.Count) +
            (Stats == null ? 0 : Stats.Count);
    }
}
