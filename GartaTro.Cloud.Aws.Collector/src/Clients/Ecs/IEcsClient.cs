/*
 * Contract for ECS inventory calls covering clusters, container instances, services, tasks, task
 * definitions and capacity providers. It is disposable along with its client.
 */
using Amazon.ECS.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.Ecs
{
    public interface IEcsClient : IDisposable
    {
        /// <summary>
        /// In EcsClient, the List methods return the ARNs of every page merged into one response.
        /// The Describe methods take a caller-built request and return the service reply as it
        /// comes.
        /// </summary>
        Task<ListClustersResponse> ListClusters(CancellationToken cancellationToken);
        Task<DescribeClustersResponse> DescribeClusters(DescribeClustersRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// The ForCluster list methods take a cluster ARN and list only that cluster's items.
        /// </summary>
        Task<ListContainerInstancesResponse> ListContainerInstancesForCluster(string clusterArn, CancellationToken cancellationToken);
        Task<DescribeContainerInstancesResponse> DescribeContainerInstancesForCluster(DescribeContainerInstancesRequest request, CancellationToken cancellationToken);
        Task<ListServicesResponse> ListServicesForCluster(string clusterArn, CancellationToken cancellationToken);
        Task<DescribeServicesResponse> DescribeServicesForCluster(DescribeServicesRequest request, CancellationToken cancellationToken);
        Task<ListTasksResponse> ListTasksForCluster(string clusterArn, CancellationToken cancellationToken);
        Task<DescribeTasksResponse> DescribeTasksForCluster(DescribeTasksRequest request, CancellationToken cancellationToken);
        Task<ListTaskDefinitionsResponse> ListTaskDefinitions(CancellationToken cancellationToken);
        Task<DescribeTaskDefinitionResponse> DescribeTaskDefinitions(DescribeTaskDefinitionRequest request, CancellationToken cancellationToken);
        Task<DescribeCapacityProvidersResponse> DescribeCapacityProviders(DescribeCapacityProvidersRequest request, CancellationToken cancellationToken);
    }
}
