/*
 * Holds volume groups, their statistics, the disks of each volume group and per-disk statistics as
 * raw JSON, and gives every piece its own serialization name in CollectEndpoints.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VolumeGroupsListResponseV4 : CollectorResponseBase
    {
        public List<JObject> VolumeGroups { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> VolumeGroupsStats { get; set; } = new Dictionary<string, JObject>();

        /// <summary>
        /// Each value is a whole list of disk objects and becomes one serialized entry named after
        /// its key.
        /// </summary>
        public Dictionary<string, List<JObject>> VolumeGroupDisks { get; set; } = new Dictionary<string, List<JObject>>();
        public Dictionary<string, JObject> DiskStats { get; set; } = new Dictionary<string, JObject>();

        public VolumeGroupsListResponseV4() : base(NutanixResourceType.VolumeGroups)
        {
        }

        /// <summary>
        /// Entries are added in a fixed order: the list, then group stats, group disks and disk
        /// stats. Within each dictionary they follow its enumeration order.
        /// </summary>
        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add($"ListV4", VolumeGroups);
            foreach (var kvp in VolumeGroupsStats)
            {
                EndpointsToSerialize.Add($"StatsV4-{kvp.Key}", kvp.Value);
            }

            foreach (var kvp in VolumeGroupDisks)
            {
                EndpointsToSerialize.Add($"Disks-ListV4-{kvp.Key}", kvp.Value);
            }

            foreach (var kvp in DiskStats)
            {
                EndpointsToSerialize.Add($"Disks-StatsV4-{kvp.Key}", kvp.Value);
            }
        }

        /// <summary>
        /// Reports zero no matter how many items are held.
        /// </summary>
        public override int TotalItems => 0;
    }
}
