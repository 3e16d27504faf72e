/*
 * Holds storage containers with their per-origin stats, datastores and VDisks, registering each as
 * a separate endpoint under List, Stats, Datastores and VDisks for serialization.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class StorageContainersResponse : CollectorResponseBase
    {
        public List<JObject> StorageContainers { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();
        public List<JObject> Datastores { get; set; } = new List<JObject>();
        public List<JObject> VDisks { get; set; } = new List<JObject>();

        public StorageContainersResponse() : base(NutanixResourceType.StorageContainers) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", StorageContainers);
            EndpointsToSerialize.Add("Stats", Stats);
            EndpointsToSerialize.Add("Datastores", Datastores);
            EndpointsToSerialize.Add("VDisks", VDisks);
        }

        /// <summary>
        /// Sums all four lists with null counted as zero; for example 3 containers, 3 stats, 2
        /// datastores and 10 VDisks give 18.
        /// </summary>
        public override int TotalItems => (StorageContainers?.Count ?? 0)
                                              + (Stats?.Count ?? 0)
                                              + (Datastores?.Count ?? 0)
                                              + (VDisks?.Count ?? 0);
    }
}
