/*
 * Turns RDS responses from the AWS SDK into the collector's model objects for snapshots, clusters
 * and instances, stamping each with the region's system name, and fills cluster and instance stats
 * objects from metric statistics keyed by metric name. Clusters must be converted before
 * instances, because converting an instance searches the converted clusters and links the two.
 * When an instance finds its cluster, it is appended to that cluster's Instances and marked as a
 * cluster member. GetStandaloneDatabaseInstances relies on that mark to leave out cluster members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon;
using Amazon.RDS.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Rds;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Rds
{
    internal static class RdsMapperExtensions
    {
        public static DatabaseSnapshot Convert(this DBSnapshot snapshot, RegionEndpoint region)
        {
            // SnapshotCreateTime becomes text with a four-digit year, two-digit month and day, a
            // 24-hour hour with no leading zero, two-digit minutes, and the UTC offset as signed
            // hours and minutes.
            return new DatabaseSnapshot
            {
                RdsInstanceId = snapshot.DBInstanceIdentifier,
                Engine = snapshot.Engine,
                AllocatedStorage = snapshot.AllocatedStorage,
                Region = region.SystemName,
                SnapshotId = snapshot.DBSnapshotIdentifier,
                SnapshotCreateTime =
                    snapshot.SnapshotCreateTime.ToString("yyyy/MM/dd H:mm zzz"),
                Status = snapshot.Status,
                Type = snapshot.SnapshotType,
                StorageType = snapshot.StorageType,
                Encrypted = snapshot.Encrypted
            };
        }
        
        public static DatabaseCluster Convert(this DBCluster cluster, RegionEndpoint region)
        {
            return new DatabaseCluster
            {
                Region = region.SystemName,
                Arn = cluster.DBClusterArn,
                ClusterIdentifier = cluster.DBClusterIdentifier,
                Engine = cluster.Engine,
                Status = cluster.Status,
                Capacity = cluster.Capacity,
                AllocatedStorageInGb = cluster.AllocatedStorage,
                StorageEncrypted = cluster.StorageEncrypted,
                BackupRetentionPeriodInDays = cluster.BackupRetentionPeriod
            };
        }
        
        /// <summary>
        /// Each metric is read with the dictionary indexer, so all thirteen keys below must be
        /// present, spelled as shown, or a KeyNotFoundException stops the assignment partway
        /// through.
        /// </summary>
        public static void Set(
            this DatabaseClusterStats clusterStats,
            Dictionary<string, MetricStats<double?>> stats)
        {
            clusterStats.ActiveTransactions = stats["ActiveTransactions"];
            clusterStats.CpuUtilization = stats["CPUUtilization"];
            clusterStats.DatabaseConnections = stats["DatabaseConnections"];
            clusterStats.NetworkReceiveThroughput = stats["NetworkReceiveThroughput"];
            clusterStats.NetworkTransmitThroughput = stats["NetworkTransmitThroughput"];
            clusterStats.Queries = stats["Queries"];
            clusterStats.ReadIops = stats["ReadIOPS"];
            clusterStats.ReadThroughput = stats["ReadThroughput"];
            clusterStats.VolumeBytesUsed = stats["VolumeBytesUsed"];
            clusterStats.VolumeReadIops = stats["VolumeReadIOPS"];
            clusterStats.VolumeWriteIops = stats["VolumeWriteIOPS"];
            clusterStats.WriteIops = stats["WriteIOPS"];
            clusterStats.WriteThroughput = stats["WriteThroughput"];
        }
        
        /// <summary>
        /// Besides returning the new instance, this changes the matched cluster in clusters by
        /// adding the instance to its Instances. The change only lasts if clusters yields the same
        /// stored objects on every enumeration, such as a materialized list.
        /// </summary>
        public static DatabaseInstance Convert(
            this DBInstance instance,
            RegionEndpoint region,
            IEnumerable<DatabaseCluster> clusters
        )
        {
            var databaseInstance = new DatabaseInstance
            {
                Region = region.SystemName,
                AvailabilityZone = instance.AvailabilityZone,
                Arn = instance.DBInstanceArn,
                InstanceIdentifier = instance.DBInstanceIdentifier,
                InstanceClass = instance.DBInstanceClass,
                Engine = instance.Engine,
                AllocatedStorageInGb = instance.AllocatedStorage,
                MaxAllocatedStorageInGb = instance.MaxAllocatedStorage,
                StorageEncrypted = instance.StorageEncrypted,
                BackupRetentionPeriodInDays = instance.BackupRetentionPeriod
            };

            // SingleOrDefault gives null when no cluster has the instance's DBClusterIdentifier,
            // and throws if two clusters share that identifier. For example, an instance in
            // cluster "aurora-a" is linked to the one converted cluster named "aurora-a".
            var cluster =
                clusters.SingleOrDefault(c => c.ClusterIdentifier == instance.DBClusterIdentifier);
            if (cluster != null)
            {
                // This flag is what GetStandaloneDatabaseInstances filters on. Instances that
                // matched no cluster keep the default value and count as standalone.
                databaseInstance.ClusterMember = true;
                cluster.Instances.Add(databaseInstance);
            }

            return databaseInstance;
        }

        /// <summary>
        /// As with the cluster version, all twelve keys must be in stats or the indexer throws.
        /// FreeStorageSpace is stored in the property marked as bytes.
        /// </summary>
        public static void Set(
            this DatabaseInstanceStats instanceStats,
            Dictionary<string, MetricStats<double?>> stats)
        {
            instanceStats.CpuUtilization = stats["CPUUtilization"];
            instanceStats.DatabaseConnections = stats["DatabaseConnections"];
            instanceStats.FreeStorageSpaceInBytes = stats["FreeStorageSpace"];
            instanceStats.NetworkReceiveThroughput = stats["NetworkReceiveThroughput"];
            instanceStats.NetworkTransmitThroughput = stats["NetworkTransmitThroughput"];
            instanceStats.ReadIops = stats["ReadIOPS"];
            instanceStats.ReadThroughput = stats["ReadThroughput"];
            instanceStats.WriteIops = stats["WriteIOPS"];
            instanceStats.WriteThroughput = stats["WriteThroughput"];
            instanceStats.DbLoad = stats["DBLoad"];
            instanceStats.DbLoadCpu = stats["DBLoadCPU"];
            instanceStats.DbLoadNonCpu = stats["DBLoadNonCPU"];
        }
        
        /// <summary>
        /// The filter is lazy and reads ClusterMember when enumerated, so the result depends on
        /// Convert having already run for these instances against the clusters.
        /// </summary>
        public static IEnumerable<DatabaseInstance> GetStandaloneDatabaseInstances(
            this IEnumerable<DatabaseInstance> instances)
        {
            return instances.Where(i => !i.ClusterMember);
        }
    }
}
