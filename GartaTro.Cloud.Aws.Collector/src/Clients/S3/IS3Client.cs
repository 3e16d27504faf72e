/*
 * Puts Amazon S3 bucket queries and one Amazon Glacier vault listing behind a single disposable
 * interface. It returns the raw SDK response types.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Glacier;
using Amazon.Glacier.Model;
using Amazon.S3;
using Amazon.S3.Model;

namespace GartaTro.Cloud.Aws.Collector.Clients.S3
{
	public interface IS3Client : IDisposable
	{
		Task<ListBucketsResponse> ListBucketsAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Each per-bucket getter below takes only a bucket name, such as one returned by
		/// ListBucketsAsync.
		/// </summary>
		Task<GetBucketLocationResponse> GetBucketLocationAsync(string bucketName, CancellationToken cancellationToken);

		Task<GetBucketEncryptionResponse> GetBucketEncryptionAsync(string bucketName, CancellationToken cancellationToken);

		Task<GetBucketVersioningResponse> GetBucketVersioningAsync(string bucketName, CancellationToken cancellationToken);

		Task<GetBucketWebsiteResponse> GetBucketWebsiteAsync(string bucketName, CancellationToken cancellationToken);

		Task<GetLifecycleConfigurationResponse> GetLifecycleConfigurationAsync(string bucketName, CancellationToken cancellationToken);

		/// <summary>
		/// Glacier vaults are listed once, not per bucket, and the call takes no argument but the
		/// token.
		/// </summary>
		Task<ListVaultsResponse> ListVaultsAsync(CancellationToken cancellationToken);
	}
}
