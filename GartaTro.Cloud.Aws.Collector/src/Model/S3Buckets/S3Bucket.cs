/*
 * Describes one S3 bucket with its size per storage type, its settings and its collected
 * statistics.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Buckets
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	public class S3Bucket
	{
		public string Name { get; set; }
		public string Region { get; set; }
		public int? NumberOfObjects { get; set; }
		/// <summary>
		/// Computed on each read from the dictionary below, counting a null size as 0: sizes 100,
		/// null and 50 give 150.
		/// </summary>
		public long TotalSizeInBytes => this.SizeInBytesByStorageType.Sum( pair => pair.Value.GetValueOrDefault() );
		public Dictionary<string, long?> SizeInBytesByStorageType { get; } = new Dictionary<string, long?>();
		public string DefaultEncryptionAlgorithm { get; set; }
		public string VersioningStatus { get; set; }

		/// <summary>
		/// Written as the enum member's name rather than its number.
		/// </summary>
		[JsonConverter( typeof( StringEnumConverter ) )]
		public WebsiteType? WebsiteType { get; set; }
		public bool? IsLifecycleEnabled { get; set; }
		public S3BucketStats Statistics { get; } = new S3BucketStats();
	}
}
