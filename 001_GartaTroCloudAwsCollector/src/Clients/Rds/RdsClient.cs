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

    /// <summary>
    /// Read-only RDS wrapper; the SDK client is created on first use and disposed only if it was
    /// created.
    /// </summary>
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

        public Task<DescribeDBSnapshotsResponse> DescribeDbSnapshotsAsync(CancellationToken cancellationToken)
        {
            // Logged under this wrapper's type, not the SDK client's type as the S3 and EKS
            // wrappers do.
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbSnapshotsAsync));
            var request = new DescribeDBSnapshotsRequest
                          {
                              Filters = new List<Filter>
                                        {
                                            new Filter
                                            {
                                                // Asks for automated, manual and backup-service
                                                // snapshots together, so other snapshot types are
                                                // left out of the result.
                                                Name = "snapshot-type",
                                                Values = new List<string> { "automated", "manual", "awsbackup" }
                                            }
                                        }
                          };
            // A single request is sent with no paging loop, so only the first page the service
            // returns reaches the caller.
            return _rdsClient.Value.DescribeDBSnapshotsAsync(request, cancellationToken);
        }

        public Task<DescribeDBClustersResponse> DescribeDbClustersAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbClustersAsync));
            var request = new DescribeDBClustersRequest();
            return _rdsClient.Value.DescribeDBClustersAsync(request, cancellationToken);
        }

        public Task<DescribeDBInstancesResponse> DescribeDbInstancesAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(RdsClient), nameof(DescribeDbInstancesAsync));
            // Uses the SDK overload without a request object, so the service's default filters and
            // page size apply.
            return _rdsClient.Value.DescribeDBInstancesAsync(cancellationToken);
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                if (_rdsClient.IsValueCreated)
                    _rdsClient.Value.Dispose();
            }
        }
    }
}
