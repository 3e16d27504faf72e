/*
 * Holds the V4 storage container list and per-key statistics, registering the list under ListV4
 * and each statistics object as its own endpoint keyed by its dictionary key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class StorageContainersListResponseV4 : CollectorResponseBase
    {
        public List<JObject> StorageContainers { get; set; } = new List<JObject>();
        public Dictionary<string, JObject> StorageContainersStats { get; set; } = new Dictionary<string, JObject>();

        public StorageContainersListResponseV4() : base(NutanixResourceType.StorageContainers) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ListV4", StorageContainers);
            foreach (var stat in StorageContainersStats)
            {
                // One endpoint per dictionary entry, so key abc yields StatsV4-abc.
                EndpointsToSerialize.Add("StatsV4-" + stat.Key, stat.Value);
            }
        }

        /// <summary>
        /// Always zero, whatever the container or statistics contents.
        /// </summary>
        public override int TotalItems => 0;
    }
}
