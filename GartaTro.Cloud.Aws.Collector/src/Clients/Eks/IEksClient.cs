/*
 * Abstracts the Amazon EKS SDK calls the collector needs behind a disposable interface that
 * returns the SDK's own response types. Each call takes a cancellation token and returns a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.EKS;
using Amazon.EKS.Model;

namespace GartaTro.Cloud.Aws.Collector.Clients.Eks
{
	public interface IEksClient : IDisposable
	{
		Task<ListClustersResponse> ListClustersAsync(CancellationToken cancellationToken);

		Task<DescribeClusterResponse> DescribeClusterAsync(string clusterName, CancellationToken cancellationToken);

		Task<ListFargateProfilesResponse> ListFargateProfilesAsync(string clusterName, CancellationToken cancellationToken);

		/// <summary>
		/// The three list calls take only a cluster name. The three describe calls, starting here,
		/// take a whole SDK request object that the caller fills in.
		/// </summary>
		Task<DescribeFargateProfileResponse> DescribeFargateProfileAsync(DescribeFargateProfileRequest request, CancellationToken cancellationToken);

		Task<ListNodegroupsResponse> ListNodeGroupsAsync(string clusterName, CancellationToken cancellationToken);

		Task<DescribeNodegroupResponse> DescribeNodeGroupAsync(DescribeNodegroupRequest request, CancellationToken cancellationToken);

		Task<ListAddonsResponse> ListAddonsAsync(string clusterName, CancellationToken cancellationToken);

		Task<DescribeAddonResponse> DescribeAddonAsync(DescribeAddonRequest request, CancellationToken cancellationToken);
	}
}
