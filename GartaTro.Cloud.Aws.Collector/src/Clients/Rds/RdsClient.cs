/*
 * Wraps the RDS SDK client for one region and lists DB snapshots, DB clusters and DB instances.
 * Each list requests pages until no marker comes back and returns all items in one response. The
 * response handed back is the last page's, with its item list replaced by the gathered list;
 * because the loop ends on an empty marker, that response carries no marker. The SDK client is
 * created lazily and disposed only if it was built.
 */
namespace GartaTro.Cloud.Aws.Collector.Clients.Rds
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Amazon;
    using Amazon.RDS;
    using Amazon.RDS.Model;
    using Amazon.Runtime;
    using GartaTro.Cloud.Aws.Collector.Model;
    using GartaTro.Cloud.Aws.Collector.Utilities;
    using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

    [ExcludeFromCodeCoverage]
    public class RdsClient : ClientBase, IRdsClient
    {
        private readonly Lazy<AmazonRDSClient> _rdsClient;

        public RdsClient(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            Guard.ArgumentIsNotNull(credentials, "credentials");
            Guard.ArgumentIsNotNull(region, "region");
            _rdsClient = new Lazy<AmazonRDSClient>(() => new AmazonRDSClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public async Task<DescribeDBSnapshotsResponse> DescribeDbSnapshotsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbSnapshotsAsync));
            // A single snapshot-type filter, sent with every page, limits results to the
            // automated, manual and awsbackup snapshot types.
            var request = new DescribeDBSnapshotsRequest
                          {
                              Filters = new List<Filter>
                                        {
                                            new Filter
                                            {
                                                Name = "snapshot-type",
                                                Values = new List<string> { "automated", "manual", "awsbackup" }
                                            }
                                        }
                          };
            // Pages are requested until the service returns no marker, and all snapshots are
            // returned to the caller in one response.
            var snapshots = new List<DBSnapshot>();
            DescribeDBSnapshotsResponse response;
            do
            {
                response = await _rdsClient.Value.DescribeDBSnapshotsAsync(request, cancellationToken).ConfigureAwait(false);
                // A page with a null list adds nothing instead of failing in AddRange. Example:
                // pages of 100, 100 and 20 snapshots give 220.
                snapshots.AddRange(response.DBSnapshots ?? new List<DBSnapshot>());
                // The same request object is reused, so setting its marker here is what moves the
                // next call on to the following page.
                request.Marker = response.Marker;
            } while (!string.IsNullOrEmpty(response.Marker));
            // Replaces the last page's own list, which held only that page's items.
            response.DBSnapshots = snapshots;
            return response;
        }

        public async Task<DescribeDBClustersResponse> DescribeDbClustersAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbClustersAsync));
            // No filter is set, so clusters are listed as the service returns them by default.
            var request = new DescribeDBClustersRequest();
            var clusters = new List<DBCluster>();
            DescribeDBClustersResponse response;
            do
            {
                response = await _rdsClient.Value.DescribeDBClustersAsync(request, cancellationToken).ConfigureAwait(false);
                clusters.AddRange(response.DBClusters ?? new List<DBCluster>());
                // Same marker handoff as the snapshot loop; clusters gather across pages in
                // arrival order.
                request.Marker = response.Marker;
            } while (!string.IsNullOrEmpty(response.Marker));
            response.DBClusters = clusters;
            return response;
        }

        public async Task<DescribeDBInstancesResponse> DescribeDbInstancesAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbInstancesAsync));
            // The service's default filters and page size apply; pages are requested until the
            // service returns no marker.
            var request = new DescribeDBInstancesRequest();
            var instances = new List<DBInstance>();
            DescribeDBInstancesResponse response;
            do
            {
                response = await _rdsClient.Value.DescribeDBInstancesAsync(request, cancellationToken).ConfigureAwait(false);
                instances.AddRange(response.DBInstances ?? new List<DBInstance>());
                request.Marker = response.Marker;
            } while (!string.IsNullOrEmpty(response.Marker));
            // The returned response keeps the last page's other fields but carries the full
            // instance list.
            response.DBInstances = instances;
            return response;
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                // Disposed only if the lazy client was built; otherwise disposing creates nothing.
                if (_rdsClient.IsValueCreated)
                    _rdsClient.Value.Dispose();
            }
        }
    }
}
