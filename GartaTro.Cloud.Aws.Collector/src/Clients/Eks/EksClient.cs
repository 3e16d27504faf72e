/*
 * Wraps the EKS SDK client for one region. Its list calls page through clusters, Fargate profiles,
 * node groups and add-ons, and its describe calls pass one request straight to the SDK. Each list
 * call builds a fresh response object and copies only the merged name list into it, so no other
 * field of the service's pages is kept. The SDK client is created lazily on the first call and
 * disposed only if it exists.
 */
namespace GartaTro.Cloud.Aws.Collector.Clients.Eks
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Amazon;
    using Amazon.EKS;
    using Amazon.EKS.Model;
    using Amazon.Runtime;
    using GartaTro.Cloud.Aws.Collector.Model;
    using GartaTro.Cloud.Aws.Collector.Utilities;
    using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

    [ExcludeFromCodeCoverage]
    public class EksClient : ClientBase, IEksClient
    {
        /// <summary>
        /// Built once, on the first Value access, and then shared by every method.
        /// </summary>
        private readonly Lazy<AmazonEKSClient> _eksClient;

        public EksClient(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            Guard.ArgumentIsNotNull(credentials, "credentials");
            Guard.ArgumentIsNotNull(region, "region");
            _eksClient = new Lazy<AmazonEKSClient>(() => new AmazonEKSClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public async Task<ListClustersResponse> ListClustersAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(ListClustersAsync));
            var result = new ListClustersResponse();
            // The first request carries an empty token, and each later request carries the
            // previous page's token. The loop ends only once a page comes back with a null
            // NextToken.
            var nextToken = string.Empty;

            do
            {
                var request = new ListClustersRequest { NextToken = nextToken };
                var response = await _eksClient.Value.ListClustersAsync(request, cancellationToken);
                // Example: pages of 100 and 3 cluster names leave 103 in result.Clusters.
                // result.NextToken is never set, so callers see no leftover token.
                result.Clusters.AddRange(response.Clusters);
                nextToken = response.NextToken;
            }
            while (nextToken != null);

            return result;
        }

        public async Task<DescribeClusterResponse> DescribeClusterAsync(string clusterName, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(DescribeClusterAsync));
            var request = new DescribeClusterRequest { Name = clusterName };
            // One call with no paging, and the response is returned as the SDK produced it.
            return await _eksClient.Value.DescribeClusterAsync(request, cancellationToken);
        }

        public async Task<ListFargateProfilesResponse> ListFargateProfilesAsync(string clusterName, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(ListFargateProfilesAsync));
            var result = new ListFargateProfilesResponse();
            var nextToken = string.Empty;

            do
            {
                // Same paging as ListClustersAsync, scoped to one cluster by repeating its name in
                // every page request.
                var request = new ListFargateProfilesRequest { ClusterName = clusterName, NextToken = nextToken };
                var response = await _eksClient.Value.ListFargateProfilesAsync(request, cancellationToken);
                result.FargateProfileNames.AddRange(response.FargateProfileNames);
                nextToken = response.NextToken;
            }
            while (nextToken != null);

            return result;
        }

        /// <summary>
        /// The caller builds the request, so cluster and profile names are passed through
        /// unchanged.
        /// </summary>
        public async Task<DescribeFargateProfileResponse> DescribeFargateProfileAsync(DescribeFargateProfileRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(DescribeFargateProfileAsync));
            return await _eksClient.Value.DescribeFargateProfileAsync(request, cancellationToken);
        }

        public async Task<ListNodegroupsResponse> ListNodeGroupsAsync(string clusterName, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(ListNodeGroupsAsync));
            var result = new ListNodegroupsResponse();
            var nextToken = string.Empty;

            do
            {
                // Each page request repeats the cluster name alongside the previous page's token.
                var request = new ListNodegroupsRequest { ClusterName = clusterName, NextToken = nextToken };
                var response = await _eksClient.Value.ListNodegroupsAsync(request, cancellationToken);
                result.Nodegroups.AddRange(response.Nodegroups);
                nextToken = response.NextToken;
            }
            while (nextToken != null);

            return result;
        }

        /// <summary>
        /// Passed through like DescribeFargateProfileAsync; the caller supplies the cluster and
        /// node group names in the request.
        /// </summary>
        public async Task<DescribeNodegroupResponse> DescribeNodeGroupAsync(DescribeNodegroupRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(DescribeNodeGroupAsync));
            return await _eksClient.Value.DescribeNodegroupAsync(request, cancellationToken);
        }

        public async Task<ListAddonsResponse> ListAddonsAsync(string clusterName, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(ListAddonsAsync));
            var result = new ListAddonsResponse();
            var nextToken = string.Empty;

            do
            {
                var request = new ListAddonsRequest { ClusterName = clusterName, NextToken = nextToken };
                var response = await _eksClient.Value.ListAddonsAsync(request, cancellationToken);
                // Add-on names from every page gather in one list, in the order the pages arrive.
                result.Addons.AddRange(response.Addons);
                nextToken = response.NextToken;
            }
            while (nextToken != null);

            return result;
        }

        public async Task<DescribeAddonResponse> DescribeAddonAsync(DescribeAddonRequest request, CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEKSClient), nameof(DescribeAddonAsync));
            return await _eksClient.Value.DescribeAddonAsync(request, cancellationToken);
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                // Only an SDK client that was already built is disposed, so disposing never
                // creates one just to close it.
                if (_eksClient.IsValueCreated)
                    ((AmazonServiceClient)_eksClient.Value).Dispose();
            }
        }
    }
}
