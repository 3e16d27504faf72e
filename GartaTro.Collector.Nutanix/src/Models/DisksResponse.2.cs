/*
 * Holds the disk objects for the Disks resource type; CollectEndpoints registers them under the
 * key "List" rather than the property name.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class DisksResponse : CollectorResponseBase
    {
        public List<JObject> Disks { get; set; } = new List<JObject>();

        public DisksResponse() : base(NutanixResourceType.Disks) { }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add("List", this.Disks);
        }

        /// <summary>
        /// A Disks list set to null counts as zero instead of throwing.
        /// </summary>
        public override int TotalItems => this.Disks != null ? this.Disks.Count : 0;

    }

}
