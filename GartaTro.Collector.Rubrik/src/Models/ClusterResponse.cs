/*
 * Holds the cluster data gathered for one collection and hands it to
 * CollectorResponseBase.WriteJson as four JSON sections. The three JObject properties and the node
 * list start empty, so a section that is never filled is written as {} or [] and adds nothing to
 * the item count.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class ClusterResponse : CollectorResponseBase
    {
        public JObject ClusterInformation { get; set; } = new JObject();
        public List<JObject> ClusterNodeIds { get; set; } = new List<JObject>();
        public JObject ClusterFipsStatus { get; set; } = new JObject();
        public JObject ClusterEncryption { get; set; } = new JObject();

        public ClusterResponse() : base(RubrikResourceType.Cluster)
        {
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ClusterInformation", ClusterInformation);
            EndpointsToSerialize.Add("ClusterNodeIds", ClusterNodeIds);
            EndpointsToSerialize.Add("ClusterEncryption", ClusterEncryption);
            // The FIPS status is written under the section name ClusterFIPS, not under its
            // property name.
            EndpointsToSerialize.Add("ClusterFIPS", ClusterFipsStatus);
        }

        public override int GetTotalItems()
        {
            // Each JObject section counts as one item when it holds any property, and each node id
            // counts as one. For example, information and encryption filled, FIPS empty and three
            // node ids give 1 + 0 + 1 + 3 = 5.
            return 
                (ClusterInformation.Count > 0 ? 1 : 0) +
                (ClusterFipsStatus.Count > 0 ? 1 : 0) + 
                (ClusterEncryption.Count > 0 ? 1 : 0) +
                ClusterNodeIds.Count;
        }
    }
}
