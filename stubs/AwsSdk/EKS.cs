// Stand-in for the AWSSDK.EKS package (not served here): the cluster, Fargate profile, node group and add-on
// listings over the REST-JSON protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.EKS.Model;
using Amazon.Runtime;
using AwsSdkStandIn;

namespace Amazon.EKS
{
    public class AmazonEKSClient : StandInServiceClient
    {
        public AmazonEKSClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "eks")
        {
        }

        public Task<ListClustersResponse> ListClustersAsync(ListClustersRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<ListClustersResponse>("clusters" + Page(request.NextToken), cancellationToken);

        public Task<DescribeClusterResponse> DescribeClusterAsync(DescribeClusterRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<DescribeClusterResponse>("clusters/" + Escape(request.Name), cancellationToken);

        public Task<ListFargateProfilesResponse> ListFargateProfilesAsync(ListFargateProfilesRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<ListFargateProfilesResponse>($"clusters/{Escape(request.ClusterName)}/fargate-profiles" + Page(request.NextToken), cancellationToken);

        public Task<DescribeFargateProfileResponse> DescribeFargateProfileAsync(DescribeFargateProfileRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<DescribeFargateProfileResponse>($"clusters/{Escape(request.ClusterName)}/fargate-profiles/{Escape(request.FargateProfileName)}", cancellationToken);

        public Task<ListNodegroupsResponse> ListNodegroupsAsync(ListNodegroupsRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<ListNodegroupsResponse>($"clusters/{Escape(request.ClusterName)}/node-groups" + Page(request.NextToken), cancellationToken);

        public Task<DescribeNodegroupResponse> DescribeNodegroupAsync(DescribeNodegroupRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<DescribeNodegroupResponse>($"clusters/{Escape(request.ClusterName)}/node-groups/{Escape(request.NodegroupName)}", cancellationToken);

        public Task<ListAddonsResponse> ListAddonsAsync(ListAddonsRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<ListAddonsResponse>($"clusters/{Escape(request.ClusterName)}/addons" + Page(request.NextToken), cancellationToken);

        public Task<DescribeAddonResponse> DescribeAddonAsync(DescribeAddonRequest request, CancellationToken cancellationToken = default)
            => RestGetAsync<DescribeAddonResponse>($"clusters/{Escape(request.ClusterName)}/addons/{Escape(request.AddonName)}", cancellationToken);

        private static string Page(string nextToken) => string.IsNullOrEmpty(nextToken) ? string.Empty : "?nextToken=" + Escape(nextToken);
    }

    public class ClusterStatus : ConstantClass { public ClusterStatus(string value) : base(value) { } }

    public class FargateProfileStatus : ConstantClass { public FargateProfileStatus(string value) : base(value) { } }

    public class NodegroupStatus : ConstantClass { public NodegroupStatus(string value) : base(value) { } }

    public class CapacityTypes : ConstantClass { public CapacityTypes(string value) : base(value) { } }

    public class AMITypes : ConstantClass { public AMITypes(string value) : base(value) { } }

    public class AddonStatus : ConstantClass { public AddonStatus(string value) : base(value) { } }
}

namespace Amazon.EKS.Model
{
    public class ListClustersRequest { public string NextToken { get; set; } }

    public class ListClustersResponse
    {
        public List<string> Clusters { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeClusterRequest { public string Name { get; set; } }

    public class DescribeClusterResponse { public Cluster Cluster { get; set; } }

    public class Cluster
    {
        public string Name { get; set; }
        public string Arn { get; set; }
        public string Version { get; set; }
        public string PlatformVersion { get; set; }
        public string RoleArn { get; set; }
        public ClusterStatus Status { get; set; }
        public VpcConfigResponse ResourcesVpcConfig { get; set; }
        public KubernetesNetworkConfigResponse KubernetesNetworkConfig { get; set; }
    }

    public class VpcConfigResponse
    {
        public string VpcId { get; set; }
        public bool EndpointPublicAccess { get; set; }
        public bool EndpointPrivateAccess { get; set; }
    }

    public class KubernetesNetworkConfigResponse { public string ServiceIpv4Cidr { get; set; } }

    public class ListFargateProfilesRequest
    {
        public string ClusterName { get; set; }
        public string NextToken { get; set; }
    }

    public class ListFargateProfilesResponse
    {
        public List<string> FargateProfileNames { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeFargateProfileRequest
    {
        public string ClusterName { get; set; }
        public string FargateProfileName { get; set; }
    }

    public class DescribeFargateProfileResponse { public FargateProfile FargateProfile { get; set; } }

    public class FargateProfile
    {
        public string FargateProfileName { get; set; }
        public string FargateProfileArn { get; set; }
        public string ClusterName { get; set; }
        public string PodExecutionRoleArn { get; set; }
        public FargateProfileStatus Status { get; set; }
        public List<FargateProfileSelector> Selectors { get; set; } = new List<FargateProfileSelector>();
    }

    public class FargateProfileSelector
    {
        public string Namespace { get; set; }
        public Dictionary<string, string> Labels { get; set; } = new Dictionary<string, string>();
    }

    public class ListNodegroupsRequest
    {
        public string ClusterName { get; set; }
        public string NextToken { get; set; }
    }

    public class ListNodegroupsResponse
    {
        public List<string> Nodegroups { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeNodegroupRequest
    {
        public string ClusterName { get; set; }
        public string NodegroupName { get; set; }
    }

    public class DescribeNodegroupResponse { public Nodegroup Nodegroup { get; set; } }

    public class Nodegroup
    {
        public string ClusterName { get; set; }
        public string NodegroupName { get; set; }
        public string NodegroupArn { get; set; }
        public string Version { get; set; }
        public NodegroupStatus Status { get; set; }
        public CapacityTypes CapacityType { get; set; }
        public NodegroupScalingConfig ScalingConfig { get; set; }
        public int DiskSize { get; set; }
        public LaunchTemplateSpecification LaunchTemplate { get; set; }
        public AMITypes AmiType { get; set; }
        public string NodeRole { get; set; }
        public List<string> InstanceTypes { get; set; } = new List<string>();
        public NodegroupHealth Health { get; set; }
        public NodegroupResources Resources { get; set; }
    }

    public class NodegroupScalingConfig
    {
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
        public int DesiredSize { get; set; }
    }

    public class LaunchTemplateSpecification
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class NodegroupHealth { public List<Issue> Issues { get; set; } = new List<Issue>(); }

    public class Issue
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public List<string> ResourceIds { get; set; } = new List<string>();
    }

    public class NodegroupResources { public List<AutoScalingGroup> AutoScalingGroups { get; set; } = new List<AutoScalingGroup>(); }

    public class AutoScalingGroup { public string Name { get; set; } }

    public class ListAddonsRequest
    {
        public string ClusterName { get; set; }
        public string NextToken { get; set; }
    }

    public class ListAddonsResponse
    {
        public List<string> Addons { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeAddonRequest
    {
        public string ClusterName { get; set; }
        public string AddonName { get; set; }
    }

    public class DescribeAddonResponse { public Addon Addon { get; set; } }

    public class Addon
    {
        public string ClusterName { get; set; }
        public string AddonName { get; set; }
        public string AddonArn { get; set; }
        public string AddonVersion { get; set; }
        public AddonStatus Status { get; set; }
        public AddonHealth Health { get; set; }
    }

    public class AddonHealth { public List<AddonIssue> Issues { get; set; } = new List<AddonIssue>(); }

    public class AddonIssue
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public List<string> ResourceIds { get; set; } = new List<string>();
    }
}
