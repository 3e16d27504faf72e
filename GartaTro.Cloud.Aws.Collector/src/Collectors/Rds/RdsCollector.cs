/*
 * Collects RDS clusters, standalone instances and snapshots from every region and merges them into
 * one response. InvokeAsync passes GetResourcesByRegionAsync to the base class's cross-region
 * helper, then flattens the per-region tuples into an RdsResponse that shares one
 * ResourceGroupStatus. Within a region, snapshots are read first, then clusters, then instances,
 * because instance conversion needs the cluster list already built. When
 * Config.QueryPerformanceData is set, each cluster and instance also gets metric statistics from
 * the AWS/RDS namespace, and a failed query there is recorded as a warning. The progress total
 * grows as each list is fetched.
 */
using Amazon;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Clients.Rds;
using GartaTro.Cloud.Aws.Collector.Model.Rds;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Rds
{
    public class RdsCollector : CollectorBase<RdsResponse>
    {
        public RdsCollector(Config config, ILogger logger, IAwsClientFactory clientFactory) : base(config, logger, clientFactory)
        {
        }

        public override ResourceGroup ResourceGroup => AwsResourceGroup.Rds;

        public override Task<RdsResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken)
        {
            try
            {
                Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

                var status = new ResourceGroupStatus(ResourceGroup, Config);

                return GetItemsAcrossRegionsAsync(GetResourcesByRegionAsync, result =>
                {
                    // Each result element is one region's tuple: Item1 clusters, Item2 standalone
                    // instances, Item3 snapshots. SelectMany concatenates them across regions.
                    var clusters = result.SelectMany(r => r.Item1);

                    var standaloneInstances = result.SelectMany(r => r.Item2);

                    var snapshots = result.SelectMany(r => r.Item3);

                    var response = new RdsResponse(status);

                    response.Clusters.AddRange(clusters);
                    response.StandaloneInstances.AddRange(standaloneInstances);
                    response.Snapshots.AddRange(snapshots);

                    // The response is returned with its TotalItems count for the cross-region
                    // helper.
                    return (response, response.TotalItems);
                }, status, collectorProgress, cancellationToken);
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while starting the call reach this handler, such as the
                // guard failing. Failures inside the returned task surface when the caller awaits
                // it.
                Logger.Log(LogLevel.Warning, ex);
                throw;
            }
        }

        private async Task<(DatabaseCluster[], DatabaseInstance[], DatabaseSnapshot[])> GetResourcesByRegionAsync(RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

            var clusters = new List<DatabaseCluster>();
            // If the delegate below ends early and control returns here, the tuple still holds an
            // empty instance array rather than null. The two lists keep whatever was added before
            // the stop.
            var standaloneInstances = Array.Empty<DatabaseInstance>();
            var dbSnapshots = new List<DatabaseSnapshot>();

            await HandleExceptionAsync(region, statusState, StatusType.Error, async () =>
            {
                using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region}"))
                using (var client = ClientFactory.CreateRds(region))
                {
                    var snapshotResponse = await client.DescribeDbSnapshotsAsync(cancellationToken).ConfigureAwait(false);
                    Logger.Log(LogLevel.Debug, snapshotResponse);
                    foreach (var dbSnapshot in snapshotResponse.DBSnapshots)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var newSnapshot = dbSnapshot.Convert(region);
                        dbSnapshots.Add(newSnapshot);
                    }

                    var clusterResponse = await client.DescribeDbClustersAsync(cancellationToken).ConfigureAwait(false);
                    Logger.Log(LogLevel.Debug, clusterResponse);

                    // The progress total starts at the cluster count. The instance count is added
                    // later, so 3 clusters and 5 instances report a total of 3 and then 8.
                    // Snapshots are never counted.
                    var progressState = new ProgressAwsRegionState(clusterResponse.DBClusters.Count, region.SystemName);

                    foreach (var cluster in clusterResponse.DBClusters)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var newCluster = cluster.Convert(region);
                        clusters.Add(newCluster);

                        // Metric failures are handled with Warning rather than Error, so one
                        // cluster's failed query is tagged with its identifier and the loop moves
                        // on.
                        if (Config.QueryPerformanceData)
                        {
                            await HandleExceptionAsync(region, statusState, StatusType.Warning, async () =>
                            {
                                var stats = await GetPerformanceStatsAsync(region, "AWS/RDS", new[] { "ActiveTransactions", "CPUUtilization", "DatabaseConnections", "NetworkReceiveThroughput", "NetworkTransmitThroughput", "Queries", "ReadIOPS", "ReadThroughput", "VolumeBytesUsed", "VolumeReadIOPS", "VolumeWriteIOPS", "WriteIOPS", "WriteThroughput" }, "DBClusterIdentifier", newCluster.ClusterIdentifier, false, cancellationToken).ConfigureAwait(false);

                                newCluster.Statistics.Set(stats);
                            }, ex =>
                            {
                                ex.AddData("clusterIdentifier", newCluster.ClusterIdentifier);
                            }, true).ConfigureAwait(false);
                        }
                        // Progress advances once per cluster whether or not metrics were queried.
                        regionProgress.Report(progressState.IncrementCompleted());
                    }

                    var instanceResponse = await client.DescribeDbInstancesAsync(cancellationToken).ConfigureAwait(false);
                    Logger.Log(LogLevel.Debug, instanceResponse);

                    // The total is raised before any instance is reported, so the completed count
                    // never exceeds it.
                    progressState.Total += instanceResponse.DBInstances.Count;

                    var newInstances = new List<DatabaseInstance>(instanceResponse.DBInstances.Count);

                    foreach (var instance in instanceResponse.DBInstances)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Conversion receives the clusters built above, which is why instances are
                        // described only after the cluster loop finishes.
                        var newInstance = instance.Convert(region, clusters);
                        newInstances.Add(newInstance);

                        if (Config.QueryPerformanceData)
                        {
                            await HandleExceptionAsync(region, statusState, StatusType.Warning, async () =>
                            {
                                var stats = await GetPerformanceStatsAsync(region, "AWS/RDS", new[] { "CPUUtilization", "DatabaseConnections", "FreeStorageSpace", "NetworkReceiveThroughput", "NetworkTransmitThroughput", "ReadIOPS", "ReadThroughput", "WriteIOPS", "WriteThroughput", "DBLoad", "DBLoadCPU", "DBLoadNonCPU" }, "DBInstanceIdentifier", newInstance.InstanceIdentifier, false, cancellationToken).ConfigureAwait(false);

                                newInstance.Statistics.Set(stats);
                            }, ex =>
                            {
                                ex.AddData("instanceIdentifier", newInstance.InstanceIdentifier);
                            }, true).ConfigureAwait(false);
                        }
                        regionProgress.Report(progressState.IncrementCompleted());
                    }
                    // Only instances left by GetStandaloneDatabaseInstances are returned. Others
                    // were still converted and may have had metrics queried.
                    standaloneInstances = newInstances.GetStandaloneDatabaseInstances().ToArray();

                    // Success is set only after snapshots, clusters and instances have all been
                    // described and converted.
                    statusState.SetStatus(StatusType.Success);

                    // The logged count covers clusters and standalone instances but not snapshots.
                    loggerScope.Completed(clusters.Count + standaloneInstances.Length);
                }
            }, null, true).ConfigureAwait(false);

            return (clusters.ToArray(), standaloneInstances, dbSnapshots.ToArray());
        }
    }
}
