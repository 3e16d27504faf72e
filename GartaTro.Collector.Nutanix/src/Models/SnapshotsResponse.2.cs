/*
 * Holds the raw JSON snapshot list, registers it under the key "List" for output and reports its
 * size.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class SnapshotsResponse : CollectorResponseBase
    {
        public List<JObject> Snapshots { get; set; } = new List<JObject>();
               
        public SnapshotsResponse()
            : base(NutanixResourceType.Snapshots)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", Snapshots);
        }

        /// <summary>
        /// A null list counts as zero items rather than throwing.
        /// </summary>
        public override int TotalItems => Snapshots == null ? 0 : Snapshots.Count;
    }
}
