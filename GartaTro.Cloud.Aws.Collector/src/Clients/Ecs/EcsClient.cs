/*
 * Wraps the ECS SDK client behind IEcsClient for one region and one key pair. The List methods
 * loop over NextToken themselves and return a newly built response that holds only the ARNs
 * gathered from every page. The Describe methods forward the caller's request unchanged and return
 * the SDK response. Task definition listing runs the paging loop twice, once per status, through a
 * private helper. The SDK client is created on first use and disposed only if it exists.
 */
using Amazon;
using Amazon.ECS;
using Amazon.ECS.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.Ecs
{
    [ExcludeFromCodeCoverage]
    public class EcsClient : ClientBase, IEcsClient
    {
        /// <summary>
        /// Built on the first Value access; the key values are read then, not in the constructor.
        /// </summary>
        private readonly Lazy<AmazonECSClient> _ecsClient;

        public EcsClient(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            Guard.ArgumentIsNotNull(credentials, nameof(credentials));
            Guard.ArgumentIsNotNull(region, nameof(region));

            _ecsClient = new Lazy<AmazonECSClient>(() => new AmazonECSClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        /// <summary>
        /// Returns a new response that holds only the cluster ARNs; the status code and metadata of
        /// the service replies are not carried over.
        /// </summary>
        public async Task<ListClustersResponse> ListClusters(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(ListClusters));

            var listClustersResponse = new ListClustersResponse();
            // The first request carries an empty token, and the loop ends only when the service
            // returns a null NextToken. Example: tokens "", then "t1", then null mean three calls,
            // with the ARNs of all three pages appended in order.
            var nextToken = string.Empty;

            do
            {
                var listClustersRequest = new ListClustersRequest() { NextToken = nextToken };
                var response = await _ecsClient.Value.ListClustersAsync(listClustersRequest, cancellationToken);

                listClustersResponse.ClusterArns.AddRange(response.ClusterArns);

                nextToken = response.NextToken;

            } while (nextToken != null);

            return listClustersResponse;
        }

        /// <summary>
        /// Forwards the caller's request unchanged; only the call name is logged.
        /// </summary>
        public async Task<DescribeClustersResponse> DescribeClusters(DescribeClustersRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeClusters));

            return await _ecsClient.Value.DescribeClustersAsync(request, cancellationToken);
        }

        /// <summary>
        /// Uses the same paging loop as ListClusters, scoped to one cluster. clusterArn is set on
        /// every page request, so each follow-up page stays on that cluster.
        /// </summary>
        public async Task<ListContainerInstancesResponse> ListContainerInstancesForCluster(string clusterArn, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(ListContainerInstancesForCluster));

            var listContainerInstanceResponse = new ListContainerInstancesResponse();
            var nextToken = string.Empty;

            do
            {
                var listContainerInstancesRequest = new ListContainerInstancesRequest() { Cluster = clusterArn, NextToken = nextToken };
                var response = await _ecsClient.Value.ListContainerInstancesAsync(listContainerInstancesRequest, cancellationToken);

                listContainerInstanceResponse.ContainerInstanceArns.AddRange(response.ContainerInstanceArns);

                nextToken = response.NextToken;

            } while (nextToken != null);

            return listContainerInstanceResponse;
        }

        public async Task<DescribeContainerInstancesResponse> DescribeContainerInstancesForCluster(DescribeContainerInstancesRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeContainerInstancesForCluster));

            return await _ecsClient.Value.DescribeContainerInstancesAsync(request, cancellationToken);
        }

        /// <summary>
        /// Collects one cluster's service ARNs across all pages, keeping them in the order the
        /// pages arrive.
        /// </summary>
        public async Task<ListServicesResponse> ListServicesForCluster(string clusterArn, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(ListServicesForCluster));

            var listServicesResponse = new ListServicesResponse();
            var nextToken = string.Empty;

            do
            {
                var listServicesRequest = new ListServicesRequest() { Cluster = clusterArn, NextToken = nextToken };
                var response = await _ecsClient.Value.ListServicesAsync(listServicesRequest, cancellationToken);

                listServicesResponse.ServiceArns.AddRange(response.ServiceArns);

                nextToken = response.NextToken;

            } while (nextToken != null);

            return listServicesResponse;
        }

        public async Task<DescribeServicesResponse> DescribeServicesForCluster(DescribeServicesRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeServicesForCluster));

            return await _ecsClient.Value.DescribeServicesAsync(request, cancellationToken);
        }

        /// <summary>
        /// Collects one cluster's task ARNs across all pages with the same token loop.
        /// </summary>
        public async Task<ListTasksResponse> ListTasksForCluster(string clusterArn, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(ListTasksForCluster));

            var listTasksResponse = new ListTasksResponse();
            var nextToken = string.Empty;

            do
            {
                var listTasksRequest = new ListTasksRequest() { Cluster = clusterArn, NextToken = nextToken };
                var response = await _ecsClient.Value.ListTasksAsync(listTasksRequest, cancellationToken);

                listTasksResponse.TaskArns.AddRange(response.TaskArns);

                nextToken = response.NextToken;

            } while (nextToken != null);

            return listTasksResponse;
        }

        public async Task<DescribeTasksResponse> DescribeTasksForCluster(DescribeTasksRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeTasksForCluster));

            return await _ecsClient.Value.DescribeTasksAsync(request, cancellationToken);
        }

        public async Task<ListTaskDefinitionsResponse> ListTaskDefinitions(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(ListTaskDefinitions));

            var listTaskDefinitionsResponse = new ListTaskDefinitionsResponse();

            // Task Definition status must be specified
            listTaskDefinitionsResponse.TaskDefinitionArns.AddRange(await GetTaskDefinitionsArnsForStatus("active", cancellationToken));
            // Inactive ARNs are appended after the active ones. The two status scans run one after
            // the other, not concurrently.
            listTaskDefinitionsResponse.TaskDefinitionArns.AddRange(await GetTaskDefinitionsArnsForStatus("inactive", cancellationToken));

            return listTaskDefinitionsResponse;
        }

        /// <summary>
        /// Despite the plural name, this forwards a single DescribeTaskDefinitionRequest and
        /// returns its one response.
        /// </summary>
        public async Task<DescribeTaskDefinitionResponse> DescribeTaskDefinitions(DescribeTaskDefinitionRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeTaskDefinitions));

            return await _ecsClient.Value.DescribeTaskDefinitionAsync(request, cancellationToken);
        }

        public async Task<DescribeCapacityProvidersResponse> DescribeCapacityProviders(DescribeCapacityProvidersRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonECSClient), nameof(DescribeCapacityProviders));

            return await _ecsClient.Value.DescribeCapacityProvidersAsync(request, cancellationToken);
        }

        /// <summary>
        /// Disposes the SDK client only if it was created, so disposal never builds one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _ecsClient.IsValueCreated)
            {
                _ecsClient.Value.Dispose();
            }
        }

        /// <summary>
        /// Pages through the task definitions of one status and returns the gathered ARN list; a
        /// ListTaskDefinitionsResponse serves only as the list holder. The status is upper-cased
        /// before sending, so the callers here pass lowercase names.
        /// </summary>
        private async Task<System.Collections.Generic.List<string>> GetTaskDefinitionsArnsForStatus(string status, CancellationToken cancellationToken)
        {
            var listTaskDefinitionsResponse = new ListTaskDefinitionsResponse();

            var nextToken = string.Empty;

            do
            {
                var listTaskDefinitionsRequest = new ListTaskDefinitionsRequest()
                {
                    NextToken = nextToken,
                    Status = status.ToUpper()
                };

                ListTaskDefinitionsResponse response = await _ecsClient.Value.ListTaskDefinitionsAsync(listTaskDefinitionsRequest, cancellationToken);

                listTaskDefinitionsResponse.TaskDefinitionArns.AddRange(response.TaskDefinitionArns);

                nextToken = response.NextToken;

            } while (nextToken != null);

            return listTaskDefinitionsResponse.TaskDefinitionArns;
        }
    }
}
