/*
 * Holds network objects and address objects for the Networks resource type; networks are
 * registered under "List" and addresses under "Addresses".
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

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
            this.EndpointsToSerialize.Add("List", this.Networks);
            this.EndpointsToSerialize.Add(nameof(this.Addresses), this.Addresses);
        }
        /// <summary>
        /// Adds the two list counts, treating a null list as zero; for example, 3 networks and 7
        /// addresses give 10.
        /// </summary>
        public override int TotalItems => (Networks == null ? 0 : Networks.Count) + (Addresses == null ? 0 : Addresses.Count);
    }
}
