/*
 * Holds one auto scaling group's size settings, the ids of its instances and its desired-capacity
 * statistics. InstanceIds and Statistics are created with the object and have no setter, so
 * callers fill them in place rather than replace them.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class AutoScalingGroup
    {
        public string Region { get; set; }

        public string Arn { get; set; }

        public string Name { get; set; }

        public int MinSize { get; set; }

        public int MaxSize { get; set; }

        public int DesiredCapacity { get; set; }

        public List<string> InstanceIds
        {
            get;
        } = new List<string>();

        public AutoScalingGroupStats Statistics
        {
            get;
        } = new AutoScalingGroupStats();
    }

    public class AutoScalingGroupStats
    {
        public MetricStats<double?> GroupDesiredCapacity
        {
            get; set;
        }
    }
}
