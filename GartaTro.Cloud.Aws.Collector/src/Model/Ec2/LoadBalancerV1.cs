/*
 * Describes one V1 load balancer with the ids of its instances and its request and processed-byte
 * statistics. Both InstanceIds and Statistics are created with the object and are filled in place.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class LoadBalancerV1
    {
        public string Region { get; set; }

        public string Name { get; set; }

        public List<string> InstanceIds
        {
            get;
        } = new List<string>();

        public LoadBalancerV1Stats Statistics
        {
            get;
        } = new LoadBalancerV1Stats();
    }

    public class LoadBalancerV1Stats
    {
        public MetricStats<double?> RequestCount
        {
            get; set;
        }

        public MetricStats<double?> EstimatedProcessedBytes
        {
            get; set;
        }
    }
}
