/*
 * Holds the disk list as raw JSON objects and publishes it under the endpoint key List; its item
 * count is the list length, or zero when the list has been set to null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class DisksResponse : CollectorResponseBase
    {
        public List<JObject> Disks { get; set; } = new List<JObject>();

        public DisksResponse() : base(NutanixResourceType.Disks) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", Disks);
        }

        public override int TotalItems => Disks?.Count ?? 0;
    }
}
