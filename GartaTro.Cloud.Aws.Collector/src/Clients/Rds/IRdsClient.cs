/*
 * Wraps three Amazon RDS describe calls, for snapshots, clusters and instances. None takes a
 * request or filter, only a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.RDS;
using Amazon.RDS.Model;

namespace GartaTro.Cloud.Aws.Collector.Clients.Rds
{
	public interface IRdsClient : IDisposable
	{
		Task<DescribeDBSnapshotsResponse> DescribeDbSnapshotsAsync(CancellationToken cancellationToken);

		Task<DescribeDBClustersResponse> DescribeDbClustersAsync(CancellationToken cancellationToken);

		Task<DescribeDBInstancesResponse> DescribeDbInstancesAsync(CancellationToken cancellationToken);
	}
}
