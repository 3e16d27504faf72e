/*
 * Holds the HA information object for the HA resource type and registers it under "Information".
 * TotalItems is 1 when that object has any property and 0 when it is empty.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class HAResponse : CollectorResponseBase
    {
        public JObject Information { get; set; } = new JObject();

        public HAResponse() : base(NutanixResourceType.HA) { }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(this.Information), this.Information);
        }

        public override int TotalItems => this.Information.Count > 0 ? 1 : 0;

    }

}
