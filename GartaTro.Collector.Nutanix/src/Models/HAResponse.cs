/*
 * Keeps the HA information as a single JSON object, registers it as the Information endpoint, and
 * reports one item when that object holds any property, otherwise zero.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class HAResponse : CollectorResponseBase
    {
        public JObject Information { get; set; } = new JObject();

        public HAResponse() : base(NutanixResourceType.HA) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("Information", Information);
        }

        public override int TotalItems => Information.Count > 0 ? 1 : 0;
    }
}
