/*
 * Holds the raw JSON volume group list, registers it under the key "List" for output and reports
 * its size.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class VolumeGroupsResponse : CollectorResponseBase
    {
        public List<JObject> VolumeGroups { get; set; } = new List<JObject>();
        
        public VolumeGroupsResponse()
            : base(NutanixResourceType.VolumeGroups)
        {            
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", VolumeGroups);            
        }

        /// <summary>
        /// A null list counts as zero instead of throwing.
        /// </summary>
        public override int TotalItems => VolumeGroups == null ? 0 : VolumeGroups.Count;
    }
}
