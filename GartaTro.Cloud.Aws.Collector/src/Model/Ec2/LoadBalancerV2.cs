/*
 * Describes one V2 load balancer with its target group names and instance ids. Its statistics take
 * one of two shapes, depending on which subclass is assigned.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class LoadBalancerV2
    {
        public string Region { get; set; }

        public string Arn { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public List<string> TargetGroupNames
        {
            get;
        } = new List<string>();

        public List<string> InstanceIds
        {
            get;
        } = new List<string>();

        /// <summary>
        /// Unlike V1, this has a setter and no initializer, so it stays null until either an
        /// application or a network statistics object is assigned.
        /// </summary>
        public LoadBalancerV2Stats Statistics { get; set; }
    }

    /// <summary>
    /// This abstract base has no members. It only lets Statistics hold either subclass, so callers
    /// must test the runtime type before they can read any metric.
    /// </summary>
    public abstract class LoadBalancerV2Stats
    {
    }

    public class LoadBalancerV2AppStats : LoadBalancerV2Stats
    {
        public MetricStats<double?> ProcessedBytes
        {
            get; set;
        }

        public MetricStats<double?> NewConnectionCount
        {
            get; set;
        }

        public MetricStats<double?> RequestCount
        {
            get; set;
        }
    }

    public class LoadBalancerV2NetStats : LoadBalancerV2Stats
    {
        public MetricStats<double?> ProcessedBytes
        {
            get; set;
        }
    }
}
