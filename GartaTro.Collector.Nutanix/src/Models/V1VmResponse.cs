/*
 * Holds VMs, their per-origin stats and attached disk objects under the HypervVms resource type,
 * each registered as its own endpoint for per-endpoint output.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class V1VmResponse : CollectorResponseBase
    {
        public List<JObject> VirtualMachines { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();
        public List<JObject> AttachedDisks { get; set; } = new List<JObject>();

        public V1VmResponse() : base(NutanixResourceType.HypervVms) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualMachines);
            EndpointsToSerialize.Add("Stats", Stats);
            EndpointsToSerialize.Add("AttachedDisks", AttachedDisks);
        }

        /// <summary>
        /// Adds the three list lengths with null as zero; for example 2 VMs, 2 stats and 3 attached
        /// disks give 7.
        /// </summary>
        public override int TotalItems => (VirtualMachines?.Count ?? 0) + (Stats?.Count ?? 0) + (AttachedDisks?.Count ?? 0);
    }
}
