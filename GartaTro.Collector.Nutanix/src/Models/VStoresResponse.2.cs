/*
 * Holds the raw JSON vstore list, registers it under the key "List" for output and reports its
 * size.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VStoresResponse : CollectorResponseBase
    {
        public List<JObject> VStores { get; set; } = new List<JObject>();
        
        public VStoresResponse()
            : base(NutanixResourceType.VStores)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VStores);            
        }

        /// <summary>
        /// A null list counts as zero instead of throwing.
        /// </summary>
        public override int TotalItems => VStores == null ? 0 : VStores.Count;
    }
}
