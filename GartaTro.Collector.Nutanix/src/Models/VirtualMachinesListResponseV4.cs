/*
 * Holds the raw JSON of virtual machines and their per-key statistics, kept apart for AHV and ESXi
 * hosts. CollectEndpoints flattens them into named entries of the inherited EndpointsToSerialize.
 * Every collection starts empty, so a collector only needs to fill what it gathers.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VirtualMachinesListResponseV4 : CollectorResponseBase
    {
        public List<JObject> AhvVirtualMachines { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> AhvVirtualMachinesStats { get; set; } = new Dictionary<string, JObject>();

        public List<JObject> EsxiVirtualMachines { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> EsxiVirtualMachinesStats { get; set; } = new Dictionary<string, JObject>();

        public VirtualMachinesListResponseV4() : base(NutanixResourceType.VirtualMachines)
        {
        }

        /// <summary>
        /// Each stats entry is named after its dictionary key: a key k under AHV becomes
        /// StatsV4-AHV-k-AVG, and under ESXi it becomes StatsV4-ESXi-k-AVG.
        /// </summary>
        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add($"AHV-ListV4", AhvVirtualMachines);
            foreach (var kvp in AhvVirtualMachinesStats)
            {
                EndpointsToSerialize.Add($"StatsV4-AHV-{kvp.Key}-AVG", kvp.Value);
            }

            EndpointsToSerialize.Add($"ESXi-ListV4", EsxiVirtualMachines);
            foreach (var kvp in EsxiVirtualMachinesStats)
            {
                EndpointsToSerialize.Add($"StatsV4-ESXi-{kvp.Key}-AVG", kvp.Value);
            }
        }

        /// <summary>
        /// Counts only the two machine lists and leaves out the statistics entries.
        /// </summary>
        public override int TotalItems => AhvVirtualMachines.Count + EsxiVirtualMachines.Count;
    }
}
