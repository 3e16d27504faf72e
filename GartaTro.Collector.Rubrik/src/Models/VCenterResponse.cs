/*
 * Collects four JSON lists for the VCenter resource type: summary data, network information,
 * hot-add network data and hot-add proxy VM information. GetTotalItems adds the four lengths, and
 * CollectEndpoints registers each list under its property name, so a per-endpoint export writes
 * four files for this resource even when some lists are empty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class VCenterResponse : CollectorResponseBase
    {
        public List<JObject> VCenterSummaryData { get; set; } = new List<JObject>();
        public List<JObject> VCenterNetworkInfoData { get; set; } = new List<JObject>();
        public List<JObject> VCenterHotAddNetworkData { get; set; } = new List<JObject>();
        public List<JObject> VCenterHotAddProxyVmInfoData { get; set; } = new List<JObject>();

        public VCenterResponse() : base(RubrikResourceType.VCenter)
        {
        }

        public override int GetTotalItems()
        {
            // Two vCenter summaries with 3 network rows each and no hot-add data give 2 + 6 = 8.
            return this.VCenterSummaryData.Count + this.VCenterNetworkInfoData.Count +
                   this.VCenterHotAddNetworkData.Count + this.VCenterHotAddProxyVmInfoData.Count;
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(VCenterSummaryData), this.VCenterSummaryData);
            this.EndpointsToSerialize.Add(nameof(VCenterNetworkInfoData), this.VCenterNetworkInfoData);
            this.EndpointsToSerialize.Add(nameof(VCenterHotAddNetworkData), this.VCenterHotAddNetworkData);
            this.EndpointsToSerialize.Add(nameof(VCenterHotAddProxyVmInfoData), this.VCenterHotAddProxyVmInfoData);
        }
    }
}
