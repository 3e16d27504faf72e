using Amazon;
using Amazon.CloudWatch.Model;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Clients.S3;
using GartaTro.Cloud.Aws.Collector.Model.S3Buckets;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors.S3Buckets
{
    /// <summary>
    /// Lists the account's buckets once, keeps those located in the regions to query, and reads each
    /// bucket's settings and daily storage metrics in its own region.
    /// </summary>
    public class S3BucketsCollector : CollectorBase<S3BucketsResponse>
    {
        /// <summary>
        /// The StorageType values S3 reports BucketSizeBytes under; each becomes a key of
        /// SizeInBytesByStorageType.
        /// </summary>
        private static readonly string[] StorageTypes =
        {
            "StandardStorage", "IntelligentTieringFAStorage", "StandardIAStorage", "OneZoneIAStorage",
            "GlacierStorage", "DeepArchiveStorage", "ReducedRedundancyStorage"
        };

        public S3BucketsCollector(Config config, ILogger logger, IAwsClientFactory clientFactory)
            : base(config, logger, clientFactory)
        { }

        public override ResourceGroup ResourceGroup => AwsResourceGroup.S3Buckets;

        public override async Task<S3BucketsResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken)
        {
            try
            {
                Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

                var status = new ResourceGroupStatus(ResourceGroup, Config);
                var response = new S3BucketsResponse(status);
                var buckets = await GetBucketsInRegionsToQueryAsync(status, cancellationToken).ConfigureAwait(false);

                response.Buckets.AddRange(await GetItemsAcrossRegionsAsync(
                                                    (region, statusState, regionProgress, token) => GetBucketsByRegionAsync(buckets, region, statusState, regionProgress, token),
                                                    status, collectorProgress, cancellationToken)
                                                .ConfigureAwait(false));

                return response;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Warning, ex);
                throw;
            }
        }

        /// <summary>
        /// Bucket listing is global, so it runs once from the default region; a failure there marks
        /// the default region as failed and leaves the list empty.
        /// </summary>
        private async Task<S3Bucket[]> GetBucketsInRegionsToQueryAsync(ResourceGroupStatus status, CancellationToken cancellationToken)
        {
            var defaultRegion = Config.GetSdkDefaultRegion();
            var buckets = new List<S3Bucket>();

            await HandleExceptionAsync(defaultRegion, status.FindStatusState(defaultRegion.SystemName), StatusType.Error, async () =>
            {
                using (IS3Client s3Client = ClientFactory.CreateS3(defaultRegion))
                {
                    var listBucketsResponse = await s3Client.ListBucketsAsync(cancellationToken).ConfigureAwait(false);
                    Logger.Log(LogLevel.Debug, listBucketsResponse);

                    foreach (var bucket in listBucketsResponse.GetBuckets().Select(b => b.Convert()))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        bucket.SetBucketLocation(await s3Client.GetBucketLocationAsync(bucket.Name, cancellationToken).ConfigureAwait(false));
                        buckets.Add(bucket);
                    }
                }
            }).ConfigureAwait(false);

            return buckets.GetForSelectedRegions(Config.RegionsToQuery).ToArray();
        }

        private async Task<S3Bucket[]> GetBucketsByRegionAsync(IEnumerable<S3Bucket> allBuckets, RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

            var buckets = allBuckets.Where(b => b.Region == region.SystemName).ToArray();

            await HandleExceptionAsync(region, statusState, StatusType.Error, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region.SystemName}"))
                using (IS3Client s3Client = ClientFactory.CreateS3(region))
                {
                    var progressState = new ProgressAwsRegionState(buckets.Length, region.SystemName);

                    foreach (var bucket in buckets)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // A bucket without default encryption comes back with no configuration.
                        var encryption = await s3Client.GetBucketEncryptionAsync(bucket.Name, cancellationToken).ConfigureAwait(false);
                        bucket.SetDefaultEncryptionAlgorithm(encryption.ServerSideEncryptionConfiguration == null ? null : encryption.GetBucketDefaultEncryptionAlgorithm());
                        bucket.SetVersioningStatus((await s3Client.GetBucketVersioningAsync(bucket.Name, cancellationToken).ConfigureAwait(false)).GetBucketVersioningStatus());
                        bucket.SetWebsiteType((await s3Client.GetBucketWebsiteAsync(bucket.Name, cancellationToken).ConfigureAwait(false)).GetBucketWebsiteType());
                        bucket.SetIsLifecycleEnabled((await s3Client.GetLifecycleConfigurationAsync(bucket.Name, cancellationToken).ConfigureAwait(false)).IsBucketLifecycleEnabled());

                        await HandleExceptionAsync(region, statusState, StatusType.Warning, () => SetStorageMetricsAsync(region, bucket, cancellationToken),
                                                   ex => ex.AddData("bucketName", bucket.Name)).ConfigureAwait(false);

                        if (Config.QueryPerformanceData)
                        {
                            await HandleExceptionAsync(region, statusState, StatusType.Warning, async () =>
                            {
                                var stats = await GetPerformanceStatsAsync(region, "AWS/S3", new[] { "AllRequests", "BytesDownloaded", "BytesUploaded", "TotalRequestLatency" }, "BucketName", bucket.Name, true, cancellationToken).ConfigureAwait(false);
                                bucket.Statistics.AllRequests = stats.GetValueOrDefault("AllRequests");
                                bucket.Statistics.BytesDownloaded = stats.GetValueOrDefault("BytesDownloaded");
                                bucket.Statistics.BytesUploaded = stats.GetValueOrDefault("BytesUploaded");
                                bucket.Statistics.TotalRequestLatency = stats.GetValueOrDefault("TotalRequestLatency");
                            }, ex => ex.AddData("bucketName", bucket.Name)).ConfigureAwait(false);
                        }

                        regionProgress.Report(progressState.IncrementCompleted());
                    }

                    statusState.SetStatus(StatusType.Success);
                    loggerScope.Completed(buckets.Length);
                }
            }).ConfigureAwait(false);

            return buckets;
        }

        /// <summary>
        /// Reads the latest daily BucketSizeBytes per storage type and NumberOfObjects; a storage type
        /// without data stays null.
        /// </summary>
        private async Task SetStorageMetricsAsync(RegionEndpoint region, S3Bucket bucket, CancellationToken cancellationToken)
        {
            var request = new GetMetricDataRequest().SetTimePastDay().SetSortByDescending();
            foreach (var storageType in StorageTypes)
            {
                request.AddQueryWithStat(storageType.ToLowerFirst(), CloudWatchConstants.SecondsInDay, "Average")
                       .SetMetric("AWS/S3", "BucketSizeBytes", BucketDimensions(bucket.Name, storageType));
            }

            request.AddQueryWithStat("numberOfObjects", CloudWatchConstants.SecondsInDay, "Average")
                   .SetMetric("AWS/S3", "NumberOfObjects", BucketDimensions(bucket.Name, "AllStorageTypes"));

            using (var cloudWatchClient = ClientFactory.CreateCloudWatch(region))
            {
                var response = await cloudWatchClient.GetMetricsAsync(request, cancellationToken).ConfigureAwait(false);
                Logger.Log(LogLevel.Debug, response);

                bucket.SizeInBytesByStorageType.AddRange(StorageTypes.Select(storageType =>
                    new KeyValuePair<string, long?>(storageType, (long?)response.GetResult(storageType.ToLowerFirst()).GetFirstValueOrDefault())));
                bucket.NumberOfObjects = (int?)response.GetResult("numberOfObjects").GetFirstValueOrDefault();
            }
        }

        private static Dimension[] BucketDimensions(string bucketName, string storageType)
        {
            return new[]
            {
                new Dimension { Name = "BucketName", Value = bucketName },
                new Dimension { Name = "StorageType", Value = storageType }
            };
        }
    }
}
