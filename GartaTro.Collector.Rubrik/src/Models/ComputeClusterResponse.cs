/*
 * Holds the compute cluster records as raw JSON objects and exposes them as one named endpoint for
 * export; the item count is simply the number of records in the list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class ComputeClusterResponse : CollectorResponseBase
    {
      public List<JObject> ComputeClusters { get; set; } = new List<JObject>();

      public ComputeClusterResponse() : base(RubrikResourceType.ComputeCluster)
      {
      }

      public override void CollectEndpoints()
      {
         this.EndpointsToSerialize.Add(nameof(ComputeClusters), ComputeClusters);   
      }

      public override int GetTotalItems()
      {
         return ComputeClusters.Count;
      }
    }
}
