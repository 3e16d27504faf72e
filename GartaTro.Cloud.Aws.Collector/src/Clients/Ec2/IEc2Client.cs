/*
 * Contract for the EC2-side inventory calls: regions, instances, instance types, volumes,
 * snapshots, Auto Scaling groups, load balancers, target groups and target health. It is
 * disposable along with its underlying clients.
 */
using Amazon.AutoScaling.Model;
using Amazon.EC2.Model;
using Amazon.ElasticLoadBalancing.Model;
using Amazon.ElasticLoadBalancingV2.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.Ec2
{
    public interface IEc2Client : IDisposable
    {
        Task<DescribeRegionsResponse> DescribeRegionsAsync(CancellationToken cancellationToken);
        Task<DescribeInstancesResponse> DescribeInstancesAsync(CancellationToken cancellationToken);
        Task<DescribeInstanceTypesResponse> DescribeInstanceTypesAsync(DescribeInstanceTypesRequest request, CancellationToken cancellationToken);
        Task<DescribeVolumesResponse> DescribeVolumesAsync(CancellationToken cancellationToken);
        Task<DescribeSnapshotsResponse> DescribeSnapshotsAsync(CancellationToken cancellationToken);
        /// <summary>
        /// In Ec2Client this is the one method that follows NextToken across all pages before
        /// returning.
        /// </summary>
        Task<DescribeAutoScalingGroupsResponse> DescribeAutoScalingGroupsAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Fully qualified because both ELB model namespaces are imported and each defines a
        /// DescribeLoadBalancersResponse.
        /// </summary>
        Task<Amazon.ElasticLoadBalancing.Model.DescribeLoadBalancersResponse> DescribeLoadBalancersV1Async(CancellationToken cancellationToken);
        Task<Amazon.ElasticLoadBalancingV2.Model.DescribeLoadBalancersResponse> DescribeLoadBalancersV2Async(CancellationToken cancellationToken);
        Task<DescribeTargetGroupsResponse> DescribeTargetGroupsAsync(CancellationToken cancellationToken);
        Task<DescribeTargetHealthResponse> DescribeTargetHealthAsync(string targetGroupArn, CancellationToken cancellationToken);
    }
}
