// Stand-in for the AWSSDK.RDS package (not served here): DescribeDBSnapshots, DescribeDBClusters and
// DescribeDBInstances over the Query protocol; see StandInServiceClient.cs.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.RDS.Model;
using AwsSdkStandIn;

namespace Amazon.RDS
{
    public class AmazonRDSClient : StandInServiceClient
    {
        private const string Version = "2014-10-31";

        public AmazonRDSClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "rds")
        {
        }

        public Task<DescribeDBSnapshotsResponse> DescribeDBSnapshotsAsync(DescribeDBSnapshotsRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeDBSnapshotsResponse>("DescribeDBSnapshots", Version, request, cancellationToken);
        }

        public Task<DescribeDBClustersResponse> DescribeDBClustersAsync(DescribeDBClustersRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeDBClustersResponse>("DescribeDBClusters", Version, request, cancellationToken);
        }

        public Task<DescribeDBInstancesResponse> DescribeDBInstancesAsync(DescribeDBInstancesRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<DescribeDBInstancesResponse>("DescribeDBInstances", Version, request, cancellationToken);
        }
    }
}

namespace Amazon.RDS.Model
{
    public class Filter
    {
        public string Name { get; set; }

        [QueryList("Value")]
        public List<string> Values { get; set; } = new List<string>();
    }

    public class DescribeDBSnapshotsRequest
    {
        [QueryList("Filter")]
        public List<Filter> Filters { get; set; } = new List<Filter>();
        public string Marker { get; set; }
    }

    public class DescribeDBSnapshotsResponse
    {
        public string Marker { get; set; }
        public List<DBSnapshot> DBSnapshots { get; set; } = new List<DBSnapshot>();
    }

    public class DBSnapshot
    {
        public string DBInstanceIdentifier { get; set; }
        public string DBSnapshotIdentifier { get; set; }
        public string Engine { get; set; }
        public int AllocatedStorage { get; set; }
        public DateTime SnapshotCreateTime { get; set; }
        public string Status { get; set; }
        public string SnapshotType { get; set; }
        public string StorageType { get; set; }
        public bool Encrypted { get; set; }
    }

    public class DescribeDBClustersRequest
    {
        public string Marker { get; set; }
    }

    public class DescribeDBClustersResponse
    {
        public string Marker { get; set; }
        public List<DBCluster> DBClusters { get; set; } = new List<DBCluster>();
    }

    public class DBCluster
    {
        public string DBClusterArn { get; set; }
        public string DBClusterIdentifier { get; set; }
        public string Engine { get; set; }
        public string Status { get; set; }
        public int Capacity { get; set; }
        public int AllocatedStorage { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriod { get; set; }
    }

    public class DescribeDBInstancesRequest
    {
        public string Marker { get; set; }
    }

    public class DescribeDBInstancesResponse
    {
        public string Marker { get; set; }
        public List<DBInstance> DBInstances { get; set; } = new List<DBInstance>();
    }

    public class DBInstance
    {
        public string AvailabilityZone { get; set; }
        public string DBInstanceArn { get; set; }
        public string DBInstanceIdentifier { get; set; }
        public string DBInstanceClass { get; set; }
        public string DBClusterIdentifier { get; set; }
        public string Engine { get; set; }
        public int AllocatedStorage { get; set; }
        public int MaxAllocatedStorage { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriod { get; set; }
    }
}
