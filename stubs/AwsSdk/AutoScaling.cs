// Stand-in for the AWSSDK.AutoScaling package (not served here): DescribeAutoScalingGroups over the Query
// protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.AutoScaling.Model;
using AwsSdkStandIn;

namespace Amazon.AutoScaling
{
    public class AmazonAutoScalingClient : StandInServiceClient
    {
        public AmazonAutoScalingClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "autoscaling")
        {
        }

        public Task<DescribeAutoScalingGroupsResponse> DescribeAutoScalingGroupsAsync(DescribeAutoScalingGroupsRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeAutoScalingGroupsResponse>("DescribeAutoScalingGroups", "2011-01-01", request, cancellationToken);
        }
    }
}

namespace Amazon.AutoScaling.Model
{
    public class DescribeAutoScalingGroupsRequest
    {
        public string NextToken { get; set; }
    }

    public class DescribeAutoScalingGroupsResponse
    {
        public string NextToken { get; set; }
        public List<AutoScalingGroup> AutoScalingGroups { get; set; } = new List<AutoScalingGroup>();
    }

    public class AutoScalingGroup
    {
        public string AutoScalingGroupARN { get; set; }
        public string AutoScalingGroupName { get; set; }
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
        public int DesiredCapacity { get; set; }
        public List<Instance> Instances { get; set; } = new List<Instance>();
        public List<EnabledMetric> EnabledMetrics { get; set; } = new List<EnabledMetric>();
    }

    public class Instance
    {
        public string InstanceId { get; set; }
    }

    public class EnabledMetric
    {
        public string Metric { get; set; }
    }
}
