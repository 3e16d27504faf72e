/*
 * Holds Windows cluster records as raw JSON objects; they are counted by list length and exported
 * under the WindowsClusters key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class WindowsClustersResponse : CollectorResponseBase
    {
        public WindowsClustersResponse() : base(RubrikResourceType.WindowsCluster)
        {
        }

        /// <summary>
        /// This list has no initializer and starts null, so it must be assigned before
        /// GetTotalItems is called.
        /// </summary>
        public List<JObject> WindowsClusters { get; set; }

        public override int GetTotalItems()
        {
            return this.WindowsClusters.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add(nameof(this.WindowsClusters), this.WindowsClusters);
        }
    }
}
