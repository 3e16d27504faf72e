/*
 * Holds the network list and the address list as raw JSON objects and registers them as the
 * endpoints List and Addresses.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class NetworksResponse : CollectorResponseBase
    {
        public List<JObject> Networks { get; set; } = new List<JObject>();
        public List<JObject> Addresses { get; set; } = new List<JObject>();

        public NetworksResponse() : base(NutanixResourceType.Networks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", Networks);
            EndpointsToSerialize.Add("Addresses", Addresses);
        }

        /// <summary>
        /// Adds the two list lengths with null counted as zero, so 3 networks and 5 addresses give
        /// 8.
        /// </summary>
        public override int TotalItems => (Networks?.Count ?? 0) + (Addresses?.Count ?? 0);
    }
}
