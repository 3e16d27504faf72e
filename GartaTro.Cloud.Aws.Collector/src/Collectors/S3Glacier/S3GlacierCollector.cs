/*
 * Gathers S3 Glacier vault listings and returns them in a single S3GlacierResponse. InvokeAsync
 * creates a ResourceGroupStatus that the response shares, then hands GetGlacierVaultsByRegionAsync
 * to GetItemsAcrossRegionsAsync as the per-region callback. Each regional call lists vaults
 * through a client from the factory, maps each vault with Convert and reports progress once per
 * vault.
 */
using Amazon;
using Amazon.Glacier.Model;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Clients.S3;
using GartaTro.Cloud.Aws.Collector.Model.S3Glacier;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors.S3Glacier
{
    public class S3GlacierCollector : CollectorBase<S3GlacierResponse>
    {
        public S3GlacierCollector(Config config, ILogger logger, IAwsClientFactory clientFactory)
            : base(config, logger, clientFactory)
        { }

        public override ResourceGroup ResourceGroup => AwsResourceGroup.S3Glacier;

        public override async Task<S3GlacierResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken)
        {
            try
            {
                Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

                var resourceGroupStatus = new ResourceGroupStatus(ResourceGroup, Config);

                var response = new S3GlacierResponse(resourceGroupStatus);
                // Vaults from all regions are appended in the order GetItemsAcrossRegionsAsync
                // returns them.
                response.Vaults.AddRange(await GetItemsAcrossRegionsAsync(GetGlacierVaultsByRegionAsync, resourceGroupStatus, collectorProgress, cancellationToken)
                                                .ConfigureAwait(false));

                return response;
            }
            catch (Exception ex)
            {
                // Any failure, including a null collectorProgress, is logged as a warning and then
                // rethrown with its stack trace intact, so callers still see it.
                Logger.Log(LogLevel.Warning, ex);
                throw;
            }
        }

        async Task<GlacierVault[]> GetGlacierVaultsByRegionAsync(RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));

            // Starts empty so that, if HandleExceptionAsync returns without the body reaching the
            // reassignment below, an empty array is returned rather than null.
            var newVaults = new List<GlacierVault>();

            await HandleExceptionAsync(region, statusState, StatusType.Error,
                async () =>
                {
                    using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region.SystemName}"))
                    using (IS3Client s3Client = ClientFactory.CreateS3(region))
                    {
                        var response = await s3Client.ListVaultsAsync(cancellationToken).ConfigureAwait(false);

                        Logger.Log(LogLevel.Debug, response);

                        newVaults = new List<GlacierVault>(response.VaultList.Count);
                        // The region's progress total is the vault count, and each vault reports
                        // once, so 5 vaults give 5 reports.
                        var regionProgressState = new ProgressAwsRegionState(response.VaultList.Count, region.SystemName);

                        foreach (DescribeVaultOutput vault in response.VaultList)
                        {
                            // Checked before each vault, so a cancel partway through stops
                            // conversion and skips the success status.
                            cancellationToken.ThrowIfCancellationRequested();

                            newVaults.Add(vault.Convert(region));
                            regionProgress.Report(regionProgressState.IncrementCompleted());
                        }

                        // Reached only when the listing and every conversion succeed; the using
                        // blocks then dispose the client and end the logger scope.
                        statusState.SetStatus(StatusType.Success);
                        loggerScope.Completed(newVaults.Count);
                    }
                }).ConfigureAwait(false);

            return newVaults.ToArray();
        }
    }
}
