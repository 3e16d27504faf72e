/*
 * Holds the cluster's data-at-rest encryption settings as one JSON object, publishes it under the
 * endpoint key Encryption, and counts as one item once that object has at least one property.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class DataAtRestResponse : CollectorResponseBase
    {
        public JObject Encryption { get; set; } = new JObject();

        public DataAtRestResponse() : base(NutanixResourceType.DataAtRest) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("Encryption", Encryption);
        }

        public override int TotalItems => Encryption.Count > 0 ? 1 : 0;
    }
}
