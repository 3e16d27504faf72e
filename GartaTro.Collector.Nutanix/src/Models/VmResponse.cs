/*
 * Holds the raw results of one virtual-machine collection (machines, statistics, attached disks
 * and snapshots) and exposes each list under a fixed endpoint name for serialization.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VmResponse : CollectorResponseBase
    {
        public List<JObject> VirtualMachines { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();
        public List<JObject> AttachedDisks { get; set; } = new List<JObject>();
        public List<JObject> Snapshots { get; set; } = new List<JObject>();

        public VmResponse() : base(NutanixResourceType.VirtualMachines)
        {
        }

        /// <summary>
        /// All four lists are added even when empty, so the serialized output always carries these
        /// four names.
        /// </summary>
        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add($"List", VirtualMachines);
            EndpointsToSerialize.Add($"Stats", Stats);
            EndpointsToSerialize.Add($"AttachedDisks", AttachedDisks);
            EndpointsToSerialize.Add($"Snapshots", Snapshots);
        }

        /// <summary>
        /// Each list is checked for null because the public setters can replace the initial empty
        /// lists with null.
        /// </summary>
        public override int TotalItems => (VirtualMachines == null ? 0 : VirtualMachines.Count) +
               (Stats == null ? 0 : Stats.Count) +
               (AttachedDisks == null ? 0 : AttachedDisks.Count) +
               (Snapshots == null ? 0 : Snapshots.Count);
    }
}
