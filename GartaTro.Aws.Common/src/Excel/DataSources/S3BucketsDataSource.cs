/*
 * Reads the bucket inventory from the shared AwsRoot and turns each named bucket into one sheet
 * row in a single GetRows pass, keeping inventory order. Byte counts go through UnitConverter from
 * Metric.B to Metric.MiB and are then cast to int, so the MB columns hold whole binary megabytes.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using S3Buckets = GartaTro.Aws.Common.Excel.Models.S3Buckets;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    /// <summary>
    /// Builds one row per named bucket with total and per-tier sizes converted from bytes to MB.
    /// </summary>
    public class S3BucketsDataSource : ISheetDataSource<S3Buckets>
    {
        /// <summary>
        /// Skipped buckets leave no gap, so a row's position need not match the bucket's position
        /// in the inventory.
        /// </summary>
        public IList<S3Buckets> GetRows(AwsRoot awsRoot)
        {
            var output = new List<S3Buckets>();

            // Throws if Resources, S3Buckets or Buckets is null.
            foreach (var bucket in awsRoot.Resources.S3Buckets.Buckets)
            {
                // check if Name is null or empty
                if (!string.IsNullOrWhiteSpace(bucket.Name))
                {
                    // GetValueOrDefault turns missing object counts and tier sizes into 0.
                    // SizeInBytesByStorageType itself has no null check and throws if absent. The
                    // int cast drops any fraction, so 2,621,440 bytes is 2.5 MiB and is stored as
                    // 2.
                    output.Add(new S3Buckets
                    {
                        Name = bucket.Name,
                        Region = bucket.Region,
                        Count = bucket.NumberOfObjects.GetValueOrDefault(),
                        TotalSizeMB = (int)UnitConverter.Convert(bucket.TotalSizeInBytes, Metric.B, Metric.MiB),
                        StandardStorageSizeMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.StandardStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        IntelligentTieringFAStorageMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.IntelligentTieringFAStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        StandardIAStorageMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.StandardIAStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        OneZoneIAStorageMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.OneZoneIAStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        GlacierStorageMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.GlacierStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        GlacierDeepArchiveStorageMb = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.DeepArchiveStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        ReducedRedundancyStorageMB = (int)UnitConverter.Convert(bucket.SizeInBytesByStorageType.ReducedRedundancyStorage.GetValueOrDefault(), Metric.B, Metric.MiB),
                        VersioningStatus = bucket.VersioningStatus,
                        WebsiteType = bucket.WebsiteType,
                        IsLifeCycleEnabled = bucket.IsLifecycleEnabled,
                        DefaultEncryptionAlgorithm = bucket.DefaultEncryptionAlgorithm
                    });
                }
            }
            // An inventory with no named buckets gives an empty list, not null.
            return output;
        }
    }
}
