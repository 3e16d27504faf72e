/*
 * Collector result for S3 buckets: it binds the base to AwsResourceGroup.S3Buckets, keeps the
 * bucket list and counts its items as the number of buckets.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Buckets
{
	using System.Collections.Generic;
	using GartaTro.Cloud.Aws.Collector.Collectors;
	using GartaTro.Cloud.Aws.Collector.Utilities.Status;

	public class S3BucketsResponse : CollectorResponseBase
	{
		public List<S3Bucket> Buckets { get; } = new List<S3Bucket>();

		public S3BucketsResponse( ResourceGroupStatus status )
			: base( AwsResourceGroup.S3Buckets, status )
		{
		}

		public override int TotalItems => this.Buckets.Count;
	}
}
