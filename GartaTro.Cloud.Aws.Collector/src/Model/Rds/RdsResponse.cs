/*
 * Gathers RDS snapshots, clusters and standalone instances into one response for
 * AwsResourceGroup.Rds.
 */
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Rds
{
    public class RdsResponse : CollectorResponseBase
    {
        /// <summary>
        /// The total counts clusters and standalone instances but not snapshots, so 2 clusters and
        /// 5 instances give 7. JsonIgnore keeps the total out of Json.NET output.
        /// </summary>
        [JsonIgnore]
        public override int TotalItems => Clusters.Count + StandaloneInstances.Count;

        public List<DatabaseSnapshot> Snapshots
        {
            get;
        } = new List<DatabaseSnapshot>();

        public List<DatabaseCluster> Clusters
        {
            get;
        } = new List<DatabaseCluster>();

        public List<DatabaseInstance> StandaloneInstances
        {
            get;
        } = new List<DatabaseInstance>();

        public RdsResponse(ResourceGroupStatus status)
            : base(AwsResourceGroup.Rds, status)
        {
        }
    }
}
