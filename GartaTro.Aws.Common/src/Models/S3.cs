/*
 * Plain property-bag types describe S3 buckets and Glacier vaults. S3Buckets and S3Glacier each
 * wrap one list. Bucket carries per-storage-class sizes and a BucketStatistics of four request and
 * transfer metrics, and Vault holds an archive count and a size. No type has logic or checks, so
 * lists and nested objects stay null until assigned.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    /// <summary>
    /// Each storage class is a nullable long, so a class with no data can be null instead of 0, and
    /// large sizes fit: 5 TB is 5,000,000,000,000 bytes, far over int's 2,147,483,647.
    /// </summary>
    public class SizeInBytesByStorageType
    {
        public long? StandardStorage { get; set; }
        public long? IntelligentTieringFAStorage { get; set; }
        public long? StandardIAStorage { get; set; }
        public long? OneZoneIAStorage { get; set; }
        public long? GlacierStorage { get; set; }
        public long? DeepArchiveStorage { get; set; }
        public long? ReducedRedundancyStorage { get; set; }
    }

    public class AllRequests
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class BytesDownloaded
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class BytesUploaded
    {
        /// <summary>
        /// Object values, while the other bucket metrics use double?, so reading these needs a type
        /// test or conversion.
        /// </summary>
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class TotalRequestLatency
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class BucketStatistics
    {
        public AllRequests AllRequests { get; set; }
        public BytesDownloaded BytesDownloaded { get; set; }
        public BytesUploaded BytesUploaded { get; set; }
        public TotalRequestLatency TotalRequestLatency { get; set; }
    }

    public class Bucket
    {
        public string Name { get; set; }
        public string Region { get; set; }
        /// <summary>
        /// int?, so a count can be null, unlike Vault.NumberOfArchives, which is a plain int.
        /// </summary>
        public int? NumberOfObjects { get; set; }
        public SizeInBytesByStorageType SizeInBytesByStorageType { get; set; }
        /// <summary>
        /// Stored on its own. Nothing sums SizeInBytesByStorageType into it, so the two can
        /// disagree, and this total cannot be null even when every class size is.
        /// </summary>
        public long TotalSizeInBytes { get; set; }
        public string DefaultEncryptionAlgorithm { get; set; }
        public string VersioningStatus { get; set; }
        public string WebsiteType { get; set; }
        public bool IsLifecycleEnabled { get; set; }
        public BucketStatistics Statistics { get; set; }
    }

    public class S3Buckets
    {
        public List<Bucket> Buckets { get; set; }
    }

    public class Vault
    {
        public string Region { get; set; }
        public string Name { get; set; }
        public string Arn { get; set; }
        public int NumberOfArchives { get; set; }
        public long SizeInBytes { get; set; }
    }

    public class S3Glacier
    {
        public List<Vault> Vaults { get; set; }
    }
}
