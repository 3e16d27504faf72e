/*
 * Holds the raw JSON results gathered for storage containers: the container list, per-origin
 * stats, datastores and vdisks. CollectEndpoints registers each collection under a key for
 * per-endpoint output files. TotalItems adds the collection sizes.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class StorageContainersResponse : CollectorResponseBase
    {
        public List<JObject> StorageContainers { get; set; } = new List<JObject>();

        public List<Stats> Stats { get; set; } = new List<Stats>();

        public List<JObject> Datastores { get; set; } = new List<JObject>();

        public List<JObject> VDisks { get; set; } = new List<JObject>();

        public StorageContainersResponse()
            : base(NutanixResourceType.StorageContainers)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", StorageContainers);
            EndpointsToSerialize.Add("Stats", Stats);
            EndpointsToSerialize.Add("Datastores", Datastores);
            EndpointsToSerialize.Add("VDisks", VDisks);
        }

        /// <summary>
        /// Null collections count as zero. For example, 2 containers, 2 stats entries and 1
        /// datastore gives 5. Each Stats entry counts once, regardless of its result count.
        /// </summary>
        public override int TotalItems => (StorageContainers == null ? 0 : StorageContainers.Count) +
            (Stats == null ? 0 : Stats.Count) +
            (Datastores == null ? 0 : Datastores.Count) +
            (VDisks == null ? 0 : VDisks.Count);
    }
}
