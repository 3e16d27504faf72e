/*
 * Carries the failover cluster records as one FailoverClusters section, with the record count as
 * the item total.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class FailoverClustersResponse : CollectorResponseBase
    {
        public FailoverClustersResponse() : base(RubrikResourceType.FailoverCluster)
        {
        }

        /// <summary>
        /// Left null until set. GetTotalItems needs it assigned, and an unset list is written as
        /// JSON null.
        /// </summary>
        public List<JObject> FailoverClusters { get; set; }

        public override int GetTotalItems()
        {
            return FailoverClusters.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("FailoverClusters", FailoverClusters);
        }
    }
}
