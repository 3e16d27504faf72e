/*
 * Request count, transfer volume and latency statistics for one bucket, each null until set.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Buckets
{
	public class S3BucketStats
	{
		public MetricStats<double?> AllRequests { get; set; }
		public MetricStats<double?> BytesDownloaded { get; set; }
		public MetricStats<double?> BytesUploaded { get; set; }
		public MetricStats<double?> TotalRequestLatency { get; set; }
	}
}
