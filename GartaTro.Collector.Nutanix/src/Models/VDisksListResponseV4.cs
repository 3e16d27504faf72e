/*
 * Holds the V4 AHV disk list plus separate AHV and ESXi statistics dictionaries, registering the
 * list under AHV-ListV4 and each statistics entry as its own endpoint.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VDisksListResponseV4 : CollectorResponseBase
    {
        public List<JObject> AhvDisks { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> AhvDisksStats { get; set; } = new Dictionary<string, JObject>();
        public Dictionary<string, JObject> EsxiDisksStats { get; set; } = new Dictionary<string, JObject>();

        public VDisksListResponseV4() : base(NutanixResourceType.VirtualDisks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("AHV-ListV4", AhvDisks);
            foreach (var stat in AhvDisksStats)
            {
                // The key is wrapped with a hypervisor prefix and an -AVG suffix, so AHV key abc
                // becomes StatsV4-AHV-abc-AVG.
                EndpointsToSerialize.Add("StatsV4-AHV-" + stat.Key + "-AVG", stat.Value);
            }
            foreach (var stat in EsxiDisksStats)
            {
                EndpointsToSerialize.Add("StatsV4-ESXi-" + stat.Key + "-AVG", stat.Value);
            }

        }

        /// <summary>
        /// Counts only the AHV disk list; neither statistics dictionary adds to it.
        /// </summary>
        public override int TotalItems => this.AhvDisks.Count;
    }
}
