/*
 * Wraps the Elastic File System SDK client for one region and exposes a single listing call that
 * merges every page of file systems into one response. The SDK client is built on first use
 * through a Lazy field and is disposed only if it was built.
 */
namespace GartaTro.Cloud.Aws.Collector.Clients.Efs
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Amazon;
    using Amazon.ElasticFileSystem;
    using Amazon.ElasticFileSystem.Model;
    using Amazon.Runtime;
    using GartaTro.Cloud.Aws.Collector.Model;
    using GartaTro.Cloud.Aws.Collector.Utilities;
    using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

    [ExcludeFromCodeCoverage]
    public class EfsClient : ClientBase, IEfsClient
    {
        /// <summary>
        /// Created at most once, on the first Value access, and Lazy's default mode makes that
        /// creation thread-safe. The closure reads the access key and secret at that moment, not in
        /// the constructor.
        /// </summary>
        private readonly Lazy<AmazonElasticFileSystemClient> _efsClient;

        public EfsClient(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            Guard.ArgumentIsNotNull(credentials, "credentials");
            Guard.ArgumentIsNotNull(region, "region");
            _efsClient = new Lazy<AmazonElasticFileSystemClient>(() => new AmazonElasticFileSystemClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public async Task<DescribeFileSystemsResponse> DescribeFileSystemsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(EfsClient), nameof(DescribeFileSystemsAsync));
            var request = new DescribeFileSystemsRequest();
            // Follows NextMarker until every page of file systems has been collected into the
            // first response.
            var response = await _efsClient.Value.DescribeFileSystemsAsync(request, cancellationToken).ConfigureAwait(false);
            var combined = response;
            // Example: pages of 100, 100 and 5 file systems give one response holding 205. The
            // loop stops at the first page with a null or empty marker, so a single page makes no
            // further call.
            while (!string.IsNullOrEmpty(response.NextMarker))
            {
                request.Marker = response.NextMarker;
                response = await _efsClient.Value.DescribeFileSystemsAsync(request, cancellationToken).ConfigureAwait(false);
                combined.FileSystems.AddRange(response.FileSystems);
            }
            // Cleared so callers don't see the first page's marker and conclude that more pages
            // remain.
            combined.NextMarker = null;
            return combined;
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                if (_efsClient.IsValueCreated)
                    ((AmazonServiceClient)_efsClient.Value).Dispose();
            }
        }
    }
}
