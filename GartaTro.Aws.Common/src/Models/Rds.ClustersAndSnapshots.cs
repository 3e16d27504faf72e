/*
 * Plain property-bag types describe RDS clusters, their member instances and database snapshots,
 * plus two metric classes used for standalone instances. Cluster holds a ClusterStatistics of
 * thirteen cluster-wide metrics and a list of ClusterInstance entries. Each entry has a
 * ClusterInstanceStatistics of twelve per-instance metrics. Every metric is its own class with
 * Minimum, Average and Maximum, typed double or object depending on the class, so many share a
 * shape yet are not interchangeable. No type has logic, and lists and nested objects stay null
 * until assigned.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    /// <summary>
    /// ClusterInstanceCpuUtilization, ClusterCpuUtilization and StandaloneInstanceCpuUtilization
    /// share a shape but are separate types, so a value of one cannot be assigned to another.
    /// </summary>
    public class ClusterInstanceCpuUtilization
    {
        /// <summary>
        /// Non-nullable doubles: absent CPU data can only appear as 0, which reads the same as a
        /// measured 0%.
        /// </summary>
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class DatabaseConnections
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class FreeStorageSpaceInBytes
    {
        /// <summary>
        /// Object values: the byte counts may hold any boxed numeric type or null. Unboxing to the
        /// wrong type, such as (long) on a boxed double, throws InvalidCastException.
        /// </summary>
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class NetworkReceiveThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class NetworkTransmitThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// Per-instance IOPS, kept apart from ClusterReadIops and VolumeReadIops, although all three
    /// share the object-typed shape.
    /// </summary>
    public class ClusterInstanceReadIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class ReadThroughput
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class ClusterInstanceWriteIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class WriteThroughput
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>
    /// DbLoad, DbLoadCpu and DbLoadNonCpu are three independent object-valued metrics. Nothing
    /// checks that the parts add up: a CPU load of 1.5 and a non-CPU load of 0.5 match a DbLoad of
    /// 2.0 only if they were stored that way.
    /// </summary>
    public class DbLoad
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class DbLoadCpu
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class DbLoadNonCpu
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>
    /// Metrics for a single database instance; cluster-wide metrics use ClusterStatistics.
    /// </summary>
    public class ClusterInstanceStatistics
    {
        public ClusterInstanceCpuUtilization CpuUtilization { get; set; }
        public DatabaseConnections DatabaseConnections { get; set; }
        public FreeStorageSpaceInBytes FreeStorageSpaceInBytes { get; set; }
        public NetworkReceiveThroughput NetworkReceiveThroughput { get; set; }
        public NetworkTransmitThroughput NetworkTransmitThroughput { get; set; }
        public ClusterInstanceReadIops ReadIops { get; set; }
        public ReadThroughput ReadThroughput { get; set; }
        public ClusterInstanceWriteIops WriteIops { get; set; }
        public WriteThroughput WriteThroughput { get; set; }
        public DbLoad DbLoad { get; set; }
        public DbLoadCpu DbLoadCpu { get; set; }
        public DbLoadNonCpu DbLoadNonCpu { get; set; }
    }

    /// <summary>
    /// A member of Cluster.Instances. Its Region and Engine are its own fields and are not checked
    /// against those of the owning Cluster.
    /// </summary>
    public class ClusterInstance
    {
        public string Region { get; set; }
        public string AvailabilityZone { get; set; }
        public string Arn { get; set; }
        public string InstanceIdentifier { get; set; }
        public string InstanceClass { get; set; }
        public string Engine { get; set; }
        /// <summary>
        /// Two separate ints. Nothing checks that MaxAllocatedStorageInGb is at least
        /// AllocatedStorageInGb, and an unset value reads as 0.
        /// </summary>
        public int AllocatedStorageInGb { get; set; }
        public int MaxAllocatedStorageInGb { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriodInDays { get; set; }
        public ClusterInstanceStatistics Statistics { get; set; }
    }

    public class ActiveTransactions
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ClusterCpuUtilization
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ClusterDatabaseConnections
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ClusterNetworkReceiveThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ClusterNetworkTransmitThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class Queries
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ClusterReadIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class ClusterReadThroughput
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>
    /// As a double, this fits byte counts beyond int range. A double holds whole numbers exactly up
    /// to 2^53, about 9.0e15.
    /// </summary>
    public class VolumeBytesUsed
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// Storage-volume IOPS, kept apart from the cluster's ReadIops and WriteIops metrics; all of
    /// them are object-valued.
    /// </summary>
    public class VolumeReadIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class VolumeWriteIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class ClusterWriteIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class ClusterWriteThroughput
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>
    /// The Cluster* metric types here share their shape with the per-instance classes, but a value
    /// cannot be assigned across them without copying the fields.
    /// </summary>
    public class ClusterStatistics
    {
        public ActiveTransactions ActiveTransactions { get; set; }
        public ClusterCpuUtilization CpuUtilization { get; set; }
        public ClusterDatabaseConnections DatabaseConnections { get; set; }
        public ClusterNetworkReceiveThroughput NetworkReceiveThroughput { get; set; }
        public ClusterNetworkTransmitThroughput NetworkTransmitThroughput { get; set; }
        public Queries Queries { get; set; }
        public ClusterReadIops ReadIops { get; set; }
        public ClusterReadThroughput ReadThroughput { get; set; }
        public VolumeBytesUsed VolumeBytesUsed { get; set; }
        public VolumeReadIops VolumeReadIops { get; set; }
        public VolumeWriteIops VolumeWriteIops { get; set; }
        public ClusterWriteIops WriteIops { get; set; }
        public ClusterWriteThroughput WriteThroughput { get; set; }
    }

    /// <summary>
    /// RdsInstanceId is a plain string, not a reference to a Cluster or ClusterInstance, and
    /// nothing here checks it against either.
    /// </summary>
    public class DatabaseSnapshot
    {
        public string RdsInstanceId { get; set; }
        public string Engine { get; set; }
        /// <summary>
        /// AllocatedStorage has no unit in its name, unlike AllocatedStorageInGb elsewhere. An
        /// unset value reads as 0.
        /// </summary>
        public int AllocatedStorage { get; set; }
        public string Region { get; set; }
        public string SnapshotId { get; set; }
        /// <summary>
        /// A string, so ordering or comparing snapshots by time needs parsing first. String order
        /// matches time order only when every value uses one fixed-width format.
        /// </summary>
        public string SnapshotCreateTime { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string StorageType { get; set; }
        /// <summary>
        /// bool? gives three states: true, false and null. StorageEncrypted on Cluster and
        /// ClusterInstance cannot be null.
        /// </summary>
        public bool? Encrypted { get; set; }
    }

    /// <summary>
    /// Used by StandaloneInstanceStatistics in Rds.StandaloneInstances.cs; do not mix it up with
    /// ClusterInstanceCpuUtilization or ClusterCpuUtilization.
    /// </summary>
    public class StandaloneInstanceCpuUtilization
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// Same shape as DatabaseConnections and ClusterDatabaseConnections, but a distinct type.
    /// </summary>
    public class StandaloneInstanceDatabaseConnections
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class Cluster
    {
        public string Region { get; set; }
        public string Arn { get; set; }
        public string ClusterIdentifier { get; set; }
        public string Engine { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// An int with no range check; an unset value also reads as 0.
        /// </summary>
        public int Capacity { get; set; }
        public int AllocatedStorageInGb { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriodInDays { get; set; }
        /// <summary>
        /// Member instances, each with its own ClusterInstanceStatistics; cluster totals are held
        /// separately in Statistics.
        /// </summary>
        public List<ClusterInstance> Instances { get; set; }
        public ClusterStatistics Statistics { get; set; }
    }
}
