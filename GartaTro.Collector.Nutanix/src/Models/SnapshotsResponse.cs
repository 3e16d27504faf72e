/*
 * Holds the snapshot list as raw JSON objects, registers it as the List endpoint, and counts its
 * length, or zero when the list is null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class SnapshotsResponse : CollectorResponseBase
    {
        public List<JObject> Snapshots { get; set; } = new List<JObject>();

        public SnapshotsResponse() : base(NutanixResourceType.Snapshots) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", Snapshots);
        }

        public override int TotalItems => Snapshots?.Count ?? 0;
    }
}
