// Stand-in for the AWSSDK.ElasticLoadBalancingV2 package (not served here): DescribeLoadBalancers,
// DescribeTargetGroups and DescribeTargetHealth over the Query protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.ElasticLoadBalancingV2.Model;
using Amazon.Runtime;
using AwsSdkStandIn;

namespace Amazon.ElasticLoadBalancingV2
{
    public class AmazonElasticLoadBalancingV2Client : StandInServiceClient
    {
        private const string Version = "2015-12-01";

        public AmazonElasticLoadBalancingV2Client(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "elasticloadbalancing")
        {
        }

        public Task<DescribeLoadBalancersResponse> DescribeLoadBalancersAsync(DescribeLoadBalancersRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeLoadBalancersResponse>("DescribeLoadBalancers", Version, request, cancellationToken);
        }

        public Task<DescribeTargetGroupsResponse> DescribeTargetGroupsAsync(DescribeTargetGroupsRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeTargetGroupsResponse>("DescribeTargetGroups", Version, request, cancellationToken);
        }

        public Task<DescribeTargetHealthResponse> DescribeTargetHealthAsync(DescribeTargetHealthRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeTargetHealthResponse>("DescribeTargetHealth", Version, request, cancellationToken);
        }
    }

    public class LoadBalancerTypeEnum : ConstantClass
    {
        public LoadBalancerTypeEnum(string value) : base(value) { }
    }

    public class TargetTypeEnum : ConstantClass
    {
        public static readonly TargetTypeEnum Instance = new TargetTypeEnum("instance");

        public TargetTypeEnum(string value) : base(value) { }
    }
}

namespace Amazon.ElasticLoadBalancingV2.Model
{
    public class DescribeLoadBalancersRequest
    {
    }

    public class DescribeLoadBalancersResponse
    {
        public List<LoadBalancer> LoadBalancers { get; set; } = new List<LoadBalancer>();
    }

    public class LoadBalancer
    {
        public string LoadBalancerArn { get; set; }
        public string LoadBalancerName { get; set; }
        public LoadBalancerTypeEnum Type { get; set; }
    }

    public class DescribeTargetGroupsRequest
    {
    }

    public class DescribeTargetGroupsResponse
    {
        public List<TargetGroup> TargetGroups { get; set; } = new List<TargetGroup>();
    }

    public class TargetGroup
    {
        public string TargetGroupArn { get; set; }
        public string TargetGroupName { get; set; }
        public TargetTypeEnum TargetType { get; set; }
        public List<string> LoadBalancerArns { get; set; } = new List<string>();
    }

    public class DescribeTargetHealthRequest
    {
        public string TargetGroupArn { get; set; }
    }

    public class DescribeTargetHealthResponse
    {
        public List<TargetHealthDescription> TargetHealthDescriptions { get; set; } = new List<TargetHealthDescription>();
    }

    public class TargetHealthDescription
    {
        public TargetDescription Target { get; set; }
    }

    public class TargetDescription
    {
        public string Id { get; set; }
    }
}
