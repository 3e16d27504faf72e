/*
 * Gathers EFS file systems from each region and returns them in one EfsResponse. InvokeAsync
 * passes GetFileSystemByRegionAsync to the base class's GetItemsAcrossRegionsAsync as the
 * per-region callback, along with a shared ResourceGroupStatus. For each region, the callback
 * describes the file systems and converts each one. When Config.QueryPerformanceData is set, it
 * also attaches CloudWatch metric statistics to each file system. A failure for a whole region
 * goes to HandleExceptionAsync as an Error, while a failure fetching one file system's metrics is
 * recorded as a Warning and tagged with that file system's ARN.
 */
using Amazon;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Efs;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Efs
{
    public class EfsCollector : CollectorBase<EfsResponse>
    {
        public EfsCollector(Config config,
                            ILogger logger,
                            IAwsClientFactory clientFactory) : base(config, logger, clientFactory) { }

        public override ResourceGroup ResourceGroup => AwsResourceGroup.Efs;

        /// <summary>
        /// The cross-region task is started first and only awaited when its items are added to the
        /// response. Because the method is async, the catch block also sees faults from that await.
        /// Those are logged at Warning and rethrown unchanged.
        /// </summary>
        public override async Task<EfsResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress,
                                                            CancellationToken cancellationToken)
        {
            try
            {
                Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

                // The same status object is passed to the base class and then to the response, so
                // per-region outcomes recorded during collection end up on the returned
                // EfsResponse.
                ResourceGroupStatus status = new ResourceGroupStatus(ResourceGroup, Config);
                var fileSystemResources = GetItemsAcrossRegionsAsync<FileSystem>(GetFileSystemByRegionAsync,
                                                                              status,
                                                                              collectorProgress,
                                                                              cancellationToken).ConfigureAwait(false);

                EfsResponse response = new EfsResponse(status);
                response.FileSystems.AddRange(await fileSystemResources);

                return response;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Warning, ex);
                throw;
            }
        }

        #region Helper Methods

        /// <summary>
        /// newFileSystems starts empty, so the method still has a list to turn into an array if the
        /// wrapped delegate stops before reassigning it.
        /// </summary>
        private async Task<FileSystem[]> GetFileSystemByRegionAsync(RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

            List<FileSystem> newFileSystems = new List<FileSystem>();
            // Any exception from describing or converting is handed to HandleExceptionAsync with
            // StatusType.Error for this region's statusState.
            await HandleExceptionAsync(region, statusState, StatusType.Error, async () =>
            {
                using (LoggerScope loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region.SystemName}"))
                using (var client = ClientFactory.CreateEfs(region))
                {
                    var fileSystemResult = await client.DescribeFileSystemsAsync(cancellationToken).ConfigureAwait(false);

                    Logger.Log(LogLevel.Debug, fileSystemResult);

                    // The list is replaced with one sized to the described count, so the returned
                    // array holds exactly the converted file systems.
                    newFileSystems = new List<FileSystem>(fileSystemResult.FileSystems.Count);

                    // The progress total is the file-system count. For 3 file systems, the reports
                    // carry 1, 2 and then 3 completed.
                    var progressState = new ProgressAwsRegionState(fileSystemResult.FileSystems.Count, region.SystemName);

                    foreach (var fileSystem in fileSystemResult.FileSystems)
                    {
                        // Cancellation is checked before each file system, so a cancel stops the
                        // loop between items rather than mid-metrics.
                        cancellationToken.ThrowIfCancellationRequested();
                        var newFileSystem = fileSystem.Convert(region);
                        newFileSystems.Add(newFileSystem);

                        // If the configuration is set to query performance data from CloudWatch, retrieve CW metric stats for the filesystem
                        if (Config.QueryPerformanceData)
                        {
                            // The file system is already in the list, so a metric failure leaves
                            // it there without statistics instead of dropping it. The handler tags
                            // the CollectorException with the file system's ARN.
                            await HandleExceptionAsync(region, statusState, StatusType.Warning, async () =>
                            {
                                var metricNames = new[] { "ClientConnections",
                                                          "DataReadIOBytes",
                                                          "DataWriteIOBytes",
                                                          "PercentIOLimit",
                                                          "PermittedThroughput" };

                                // Queries the five metrics in the AWS/EFS namespace, filtered by
                                // the FileSystemId dimension for this file system.
                                var result = await GetPerformanceStatsAsync(region, 
                                                                     "AWS/EFS", 
                                                                     metricNames, 
                                                                     "FileSystemId", 
                                                                     fileSystem.FileSystemId, 
                                                                     false,
                                                                     cancellationToken).ConfigureAwait(false);

                                newFileSystem.Statistics.Set(result);

                            }, (CollectorException ex) =>
                            {
                                ex.AddData("fileSystemArn", newFileSystem.Arn);
                            })
                            .ConfigureAwait(false);
                        }

                        // Progress is reported once per file system, after its metrics step,
                        // whether that step succeeded or not.
                        regionProgress.Report(progressState.IncrementCompleted());
                    }

                    // Success is set only when every file system has been processed without an
                    // exception escaping the loop.
                    statusState.SetStatus(StatusType.Success);
                    loggerScope.Completed(newFileSystems.Count);
                }
            }).ConfigureAwait(false);

            return newFileSystems.ToArray();
        }
        #endregion
    }
}
