/*
 * Wraps an S3 SDK client and a Glacier SDK client that share one region and one set of
 * credentials. Both are created lazily, so a caller using only bucket calls never builds the
 * Glacier client. Bucket calls check the bucket name, log the SDK call and return the SDK's task
 * without awaiting it. ListVaultsAsync is the only method that pages, and Dispose releases
 * whichever of the two clients was actually built.
 */
namespace GartaTro.Cloud.Aws.Collector.Clients.S3
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Amazon;
    using Amazon.Glacier;
    using Amazon.Glacier.Model;
    using Amazon.Runtime;
    using Amazon.S3;
    using Amazon.S3.Model;
    using GartaTro.Cloud.Aws.Collector.Model;
    using GartaTro.Cloud.Aws.Collector.Utilities;
    using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

    [ExcludeFromCodeCoverage]
    public class S3Client : ClientBase, IS3Client
    {
        private readonly Lazy<AmazonS3Client> _s3Client;
        /// <summary>
        /// Independent of _s3Client; each Lazy builds its own client on its first Value access.
        /// </summary>
        private readonly Lazy<AmazonGlacierClient> _glacierClient;

        public S3Client(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            Guard.ArgumentIsNotNull(credentials, "credentials");
            Guard.ArgumentIsNotNull(region, "region");

            _s3Client = new Lazy<AmazonS3Client>(() => new AmazonS3Client(credentials.AccessKeyId, credentials.SecretAccessKey, region));
            _glacierClient = new Lazy<AmazonGlacierClient>(() => new AmazonGlacierClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public Task<ListBucketsResponse> ListBucketsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(ListBucketsAsync));
            // The SDK task is returned unawaited, so this method adds no async state machine of
            // its own.
            return _s3Client.Value.ListBucketsAsync(cancellationToken);
        }

        public Task<GetBucketLocationResponse> GetBucketLocationAsync(string bucketName, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(bucketName, nameof(bucketName));
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(GetBucketLocationAsync));
            // Uses the overload that takes only the bucket name, with no separate request object.
            return _s3Client.Value.GetBucketLocationAsync(bucketName, cancellationToken);
        }

        public Task<GetBucketEncryptionResponse> GetBucketEncryptionAsync(string bucketName, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(bucketName, nameof(bucketName));
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(GetBucketEncryptionAsync));
            // Unlike the other bucket calls, this one builds an explicit request, which lets the
            // request itself be logged at Debug level before it is sent.
            var request = new GetBucketEncryptionRequest { BucketName = bucketName };
            Logger.Log(LogLevel.Debug, request);
            return _s3Client.Value.GetBucketEncryptionAsync(request, cancellationToken);
        }

        public Task<GetBucketVersioningResponse> GetBucketVersioningAsync(string bucketName, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(bucketName, nameof(bucketName));
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(GetBucketVersioningAsync));
            return _s3Client.Value.GetBucketVersioningAsync(bucketName, cancellationToken);
        }

        public Task<GetBucketWebsiteResponse> GetBucketWebsiteAsync(string bucketName, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(bucketName, nameof(bucketName));
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(GetBucketWebsiteAsync));
            return _s3Client.Value.GetBucketWebsiteAsync(bucketName, cancellationToken);
        }

        public Task<GetLifecycleConfigurationResponse> GetLifecycleConfigurationAsync(string bucketName, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(bucketName, nameof(bucketName));
            Logger.LogSdkCall(typeof(AmazonS3Client), nameof(GetLifecycleConfigurationAsync));
            return _s3Client.Value.GetLifecycleConfigurationAsync(bucketName, cancellationToken);
        }

        /// <summary>
        /// Vaults are listed through the Glacier client, under the same credentials and region as
        /// the buckets; the marker is followed until every page of vaults has been collected into the
        /// first response.
        /// </summary>
        public async Task<ListVaultsResponse> ListVaultsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonGlacierClient), nameof(ListVaultsAsync));
            var request = new ListVaultsRequest();
            // response stays the first page and collects the vaults from every later page, while
            // page moves forward one marker at a time.
            var response = await _glacierClient.Value.ListVaultsAsync(request, cancellationToken).ConfigureAwait(false);
            var page = response;
            while (!string.IsNullOrEmpty(page.Marker))
            {
                // The request object is reused, so only its marker changes between calls.
                request.Marker = page.Marker;
                page = await _glacierClient.Value.ListVaultsAsync(request, cancellationToken).ConfigureAwait(false);
                // Example: a first page of 10 vaults followed by a page of 4 leaves 14 in
                // response.VaultList.
                response.VaultList.AddRange(page.VaultList);
            }
            // Clears the first page's marker so the merged response does not look incomplete.
            response.Marker = null;
            return response;
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                // Each client is disposed only if it was built, so a wrapper that never listed
                // vaults never creates a Glacier client here.
                if (_s3Client.IsValueCreated)
                    _s3Client.Value.Dispose();
                
                if (_glacierClient.IsValueCreated)
                    ((AmazonServiceClient)_glacierClient.Value).Dispose();
            }
        }
    }
}
