/*
 * Holds the raw JSON virtual disk list and its per-origin stats under the VirtualDisks resource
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
    public class VirtualDisksResponse : CollectorResponseBase
    {
        public List<JObject> VirtualDisks { get; set; } = new List<JObject>();

        public List<Stats> Stats { get; set; } = new List<Stats>();

        public VirtualDisksResponse()
            : base(NutanixResourceType.VirtualDisks)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualDisks);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// For example, 6 disks and 6 stats entries gives 12, and a null list adds zero.
        /// </summary>
        public override int TotalItems => (VirtualDisks == null ? 0 : VirtualDisks.Count) +
            (Stats == null ? 0 : Stats.Count);
    }
}
