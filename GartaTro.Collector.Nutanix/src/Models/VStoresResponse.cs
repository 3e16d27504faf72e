/*
 * Holds the raw VStores list and exposes it under the single name List for serialization. Its size
 * feeds TotalItems.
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

        public VStoresResponse() : base(NutanixResourceType.VStores)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add($"List", VStores);
        }

        public override int TotalItems
        {
            get
            {
                // A null list, possible through the public setter, counts as zero instead of
                // throwing.
                if (VStores != null)
                {
                    return VStores.Count;
                }

                return 0;
            }
        }
    }
}
