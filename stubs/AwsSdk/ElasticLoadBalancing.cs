// Stand-in for the AWSSDK.ElasticLoadBalancing package (not served here): classic DescribeLoadBalancers over
// the Query protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.ElasticLoadBalancing.Model;
using AwsSdkStandIn;

namespace Amazon.ElasticLoadBalancing
{
    public class AmazonElasticLoadBalancingClient : StandInServiceClient
    {
        public AmazonElasticLoadBalancingClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "elasticloadbalancing")
        {
        }

        public Task<DescribeLoadBalancersResponse> DescribeLoadBalancersAsync(CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeLoadBalancersResponse>("DescribeLoadBalancers", "2012-06-01", null, cancellationToken);
        }
    }
}

namespace Amazon.ElasticLoadBalancing.Model
{
    public class DescribeLoadBalancersResponse
    {
        public List<LoadBalancerDescription> LoadBalancerDescriptions { get; set; } = new List<LoadBalancerDescription>();
    }

    public class LoadBalancerDescription
    {
        public string LoadBalancerName { get; set; }
        public List<Instance> Instances { get; set; } = new List<Instance>();
    }

    public class Instance
    {
        public string InstanceId { get; set; }
    }
}
