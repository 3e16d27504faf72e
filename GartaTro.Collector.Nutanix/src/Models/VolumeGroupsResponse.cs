/*
 * Holds the raw list of volume groups and exposes it under the single name List for serialization.
 * TotalItems is that list's count.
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

        public VolumeGroupsResponse() : base(NutanixResourceType.VolumeGroups)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add($"List", VolumeGroups);
        }

        public override int TotalItems
        {
            get
            {
                // The public setter can set the list to null, which counts as zero items.
                if (VolumeGroups != null)
                {
                    return VolumeGroups.Count;
                }

                return 0;
            }
        }
    }
}
