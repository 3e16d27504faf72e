/*
 * Holds the raw JSON results gathered for virtual machines: the VM list, per-origin stats,
 * attached disks and snapshots. CollectEndpoints registers each collection under a key for
 * per-endpoint output files, and TotalItems adds their sizes.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VmResponse : CollectorResponseBase
    {
        public List<JObject> VirtualMachines { get; set; } = new List<JObject>();

        public List<Stats> Stats { get; set; } = new List<Stats>();

        public List<JObject> AttachedDisks { get; set; } = new List<JObject>();

        public List<JObject> Snapshots { get; set; } = new List<JObject>();

        public VmResponse()
            : base(NutanixResourceType.VirtualMachines)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VirtualMachines);
            EndpointsToSerialize.Add("Stats", Stats);
            EndpointsToSerialize.Add("AttachedDisks", AttachedDisks);
            EndpointsToSerialize.Add("Snapshots", Snapshots);
        }

        /// <summary>
        /// Null collections add zero. For example, 2 VMs, 2 stats entries, 3 attached disks and 1
        /// snapshot gives 8.
        /// </summary>
        public override int TotalItems => (VirtualMachines == null ? 0 : VirtualMachines.Count) +
            (Stats == null ? 0 : Stats.Count) +
            (AttachedDisks == null ? 0 : AttachedDisks.Count) + 
            (Snapshots == null ? 0 : Snapshots.Count);
    }
}
