/*
 * Holds the V4 recovery point list as raw JSON objects and registers it as the single endpoint
 * ListV4.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class RecoveryPointsListResponseV4 : CollectorResponseBase
    {
        public List<JObject> RecoveryPoints { get; set; } = new List<JObject>();

        public RecoveryPointsListResponseV4() : base(NutanixResourceType.RecoveryPoints) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ListV4", RecoveryPoints);
        }

        /// <summary>
        /// Always zero, so recovery points never add to the aggregate count.
        /// </summary>
        public override int TotalItems => 0;
    }
}
