/*
 * Holds the V4 physical disk list and a dictionary of per-key statistics, registering the list
 * under ListV4 and each statistics object as its own endpoint keyed by the dictionary key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class PhysicalDisksListResponseV4 : CollectorResponseBase
    {
        public List<JObject> PhysicalDisks { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> PhysicalDisksStats { get; set; } = new Dictionary<string, JObject>();

        public PhysicalDisksListResponseV4() : base(NutanixResourceType.PhysicalDisks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ListV4", PhysicalDisks);

            foreach (var stat in PhysicalDisksStats)
            {
                // A stats key of xyz becomes the endpoint StatsV4-xyz, one endpoint per dictionary
                // entry.
                EndpointsToSerialize.Add("StatsV4-" + stat.Key, stat.Value);
            }
        }

        /// <summary>
        /// Always zero, regardless of how many disks or statistics are held.
        /// </summary>
        public override int TotalItems => 0;
    }
}
