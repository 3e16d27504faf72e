/*
 * Plain property-bag types describe an EC2 inventory. The Ec2 root holds lists of instances,
 * orphaned EBS volumes, orphaned snapshots, auto scaling groups, two kinds of load balancer and
 * volume snapshots. Each entry nests its own statistics objects. Every metric is a small class
 * with Minimum, Average and Maximum, and the numeric type differs from class to class (int?,
 * double?, double or object), so how an absent value can show up depends on the class. No type has
 * a constructor, initializer or logic, so every list and nested object starts as null until a
 * caller assigns it, and nothing checks ranges or links between entries.
 */
using GartaTro.Aws.Common.Models;
using System;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    /// <summary>
    /// Holds a type's default core and thread counts. Instance keeps its own CpuCores and
    /// ThreadsPerCpuCore, and nothing here ties those to DefaultCpuCores or
    /// DefaultThreadsPerCpuCore.
    /// </summary>
    public class InstanceType
    {
        public string Name { get; set; }
        /// <summary>
        /// As an int this holds up to 2,147,483,647. A count in bytes would overflow past about 2
        /// GB, while byte counts such as DiskUsed.SizeInBytes use long.
        /// </summary>
        public int MemoryInMb { get; set; }
        public int DefaultCpuCores { get; set; }
        public int DefaultThreadsPerCpuCore { get; set; }
    }

    /// <summary>
    /// Snapshot taken of an attached volume. Its shape matches OrphanedEbsVolumeSnapshot and
    /// OrphanedSnapshot, but the types are kept apart, so a value of one cannot be assigned to
    /// another without copying its fields.
    /// </summary>
    public class Snapshot
    {
        public string Region { get; set; }
        public string SnapshotId { get; set; }
        /// <summary>
        /// Typed as object, unlike OrphanedSnapshot.Description, which is a string. Reading it as
        /// text needs a type test or ToString, and it may be null.
        /// </summary>
        public object Description { get; set; }
        /// <summary>
        /// A non-nullable int, so an unset size reads as 0.
        /// </summary>
        public int VolumeSizeInGb { get; set; }
    }

    /// <summary>
    /// The seven per-volume metric classes share this Minimum/Average/Maximum shape. VolumeIdleTime
    /// is the only one that uses double?; the others use int?. Nullable values let null mark a
    /// missing statistic apart from a measured 0.
    /// </summary>
    public class VolumeReadBytesPerSec
    {
        /// <summary>
        /// The three values are set independently, and nothing checks Minimum &lt;= Average &lt;=
        /// Maximum. Because they are ints, an average such as 12.5 has to be rounded or truncated
        /// before it is stored.
        /// </summary>
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class VolumeWriteBytesPerSec
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class VolumeIdleTime
    {
        /// <summary>
        /// These are double?, so idle time can carry fractions, unlike the int? volume metrics
        /// around it.
        /// </summary>
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class ReadLatencyMicrosec
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class ReadIops
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class WriteLatencyMicrosec
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class WriteIops
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    /// <summary>
    /// Per-volume metrics for volumes attached to an instance; orphaned volumes use
    /// OrphanedEbsVolumeStatistics, whose fields are untyped.
    /// </summary>
    public class Statistics
    {
        /// <summary>
        /// Each metric object is null until assigned, so a reader must check the object itself
        /// before reading its Minimum, Average or Maximum.
        /// </summary>
        public VolumeReadBytesPerSec VolumeReadBytesPerSec { get; set; }
        public VolumeWriteBytesPerSec VolumeWriteBytesPerSec { get; set; }
        public VolumeIdleTime VolumeIdleTime { get; set; }
        public ReadLatencyMicrosec ReadLatencyMicrosec { get; set; }
        public ReadIops ReadIops { get; set; }
        public WriteLatencyMicrosec WriteLatencyMicrosec { get; set; }
        public WriteIops WriteIops { get; set; }
    }

    /// <summary>
    /// Describes a volume attached to an instance. OrphanedEbsVolume repeats these fields but types
    /// CreatedFromSnapshotId as object and uses the Orphaned* snapshot and statistics classes.
    /// </summary>
    public class Volume
    {
        public string Region { get; set; }
        public string AvailabilityZone { get; set; }
        public string VolumeId { get; set; }
        public bool IsBoot { get; set; }
        public bool Encrypted { get; set; }
        /// <summary>
        /// Non-nullable ints: an unset PeakSupportedIops or SizeInGb reads as 0, not as missing.
        /// </summary>
        public int PeakSupportedIops { get; set; }
        public int SizeInGb { get; set; }
        /// <summary>
        /// A plain id string that is not linked to any entry in Snapshots; it is null until set.
        /// </summary>
        public string CreatedFromSnapshotId { get; set; }
        public string VolumeType { get; set; }
        /// <summary>
        /// Starts as null, so a loop over it must check first. An empty list and null are distinct
        /// states.
        /// </summary>
        public List<Snapshot> Snapshots { get; set; }
        public Statistics Statistics { get; set; }
    }

    /// <summary>
    /// One usage row kept in Instance.DiskUsed. Nothing here checks that Label values are unique
    /// across rows.
    /// </summary>
    public class DiskUsed
    {
        public string Label { get; set; }
        /// <summary>
        /// A double with no range check; nothing here limits it to 0 through 100.
        /// </summary>
        public double PercentUsed { get; set; }
        /// <summary>
        /// A long? holds sizes far beyond int's 2,147,483,647: 500 GB is 500,000,000,000 bytes. It
        /// can be null while PercentUsed still holds a value.
        /// </summary>
        public long? SizeInBytes { get; set; }
    }

    /// <summary>
    /// All six fields are strings, with no address parsing or format check. SubnetId and VpcId here
    /// are separate from Instance.SubnetId and Instance.VpcId, and nothing keeps them equal.
    /// </summary>
    public class NetworkInterface
    {
        public string PublicDns { get; set; }
        public string PublicIp { get; set; }
        public string PrivateDns { get; set; }
        public string PrivateIp { get; set; }
        public string SubnetId { get; set; }
        public string VpcId { get; set; }
    }

    /// <summary>
    /// These are double?, so both fractions and absence fit. DiskReadIops through
    /// DiskWriteBytesPerSec use int?, and MemoryUsedPercent uses non-nullable double.
    /// </summary>
    public class CpuUtilization
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class DiskReadIops
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class DiskWriteIops
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class DiskReadBytesPerSec
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class DiskWriteBytesPerSec
    {
        public int? Minimum { get; set; }
        public int? Average { get; set; }
        public int? Maximum { get; set; }
    }

    public class MemoryUsedPercent
    {
        /// <summary>
        /// Unlike the sibling metrics, these cannot be null, so an absent memory statistic can only
        /// appear as 0.0, which reads the same as a measured 0%.
        /// </summary>
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class InstanceStatistics
    {
        public CpuUtilization CpuUtilization { get; set; }
        public DiskReadIops DiskReadIops { get; set; }
        public DiskWriteIops DiskWriteIops { get; set; }
        public DiskReadBytesPerSec DiskReadBytesPerSec { get; set; }
        public DiskWriteBytesPerSec DiskWriteBytesPerSec { get; set; }
        public MemoryUsedPercent MemoryUsedPercent { get; set; }
    }

    public class Instance
    {
        public string Region { get; set; }
        public string InstanceId { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public InstanceType InstanceType { get; set; }
        public string Architecture { get; set; }
        public int CpuCores { get; set; }
        public int ThreadsPerCpuCore { get; set; }
        public string CapacityReservationId { get; set; }
        /// <summary>
        /// Each volume carries its own Region and AvailabilityZone, and nothing checks that they
        /// match the instance's.
        /// </summary>
        public List<Volume> Volumes { get; set; }
        public List<DiskUsed> DiskUsed { get; set; }
        public string ImageId { get; set; }
        public List<NetworkInterface> NetworkInterfaces { get; set; }
        public bool EnhancedMonitoringEnabled { get; set; }
        public string AvailabilityZone { get; set; }
        public string Tenancy { get; set; }
        public string SubnetId { get; set; }
        public string VpcId { get; set; }
        /// <summary>
        /// This is InstanceStatistics, not the volume-level Statistics class that Volume uses under
        /// the same property name.
        /// </summary>
        public InstanceStatistics Statistics { get; set; }
    }

    /// <summary>
    /// This is the element type of OrphanedEbsVolume.Snapshots, so a Snapshot value cannot be added
    /// to that list directly.
    /// </summary>
    public class OrphanedEbsVolumeSnapshot
    {
        public string Region { get; set; }
        public string SnapshotId { get; set; }
        public object Description { get; set; }
        public int VolumeSizeInGb { get; set; }
    }

    public class OrphanedEbsVolumeReadBytesPerSec
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsVolumeWriteBytesPerSec
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsVolumeIdleTime
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsReadLatencyMicrosec
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsReadIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsWriteLatencyMicrosec
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsWriteIops
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    public class OrphanedEbsVolumeStatistics
    {
        public OrphanedEbsVolumeReadBytesPerSec VolumeReadBytesPerSec { get; set; }
        public OrphanedEbsVolumeWriteBytesPerSec VolumeWriteBytesPerSec { get; set; }
        public OrphanedEbsVolumeIdleTime VolumeIdleTime { get; set; }
        public OrphanedEbsReadLatencyMicrosec ReadLatencyMicrosec { get; set; }
        public OrphanedEbsReadIops ReadIops { get; set; }
        public OrphanedEbsWriteLatencyMicrosec WriteLatencyMicrosec { get; set; }
        public OrphanedEbsWriteIops WriteIops { get; set; }
    }

    public class OrphanedEbsVolume
    {
        public string Region { get; set; }
        public string AvailabilityZone { get; set; }
        public string VolumeId { get; set; }
        public bool IsBoot { get; set; }
        public bool Encrypted { get; set; }
        public int PeakSupportedIops { get; set; }
        public int SizeInGb { get; set; }
        /// <summary>
        /// Typed as object here but as string in Volume, so copying between the two needs a cast or
        /// ToString.
        /// </summary>
        public object CreatedFromSnapshotId { get; set; }
        public string VolumeType { get; set; }
        public List<OrphanedEbsVolumeSnapshot> Snapshots { get; set; }
        public OrphanedEbsVolumeStatistics Statistics { get; set; }
    }

    /// <summary>
    /// Description is a string here, unlike the object-typed Description in Snapshot and
    /// OrphanedEbsVolumeSnapshot.
    /// </summary>
    public class OrphanedSnapshot
    {
        public string Region { get; set; }
        public string SnapshotId { get; set; }
        public string Description { get; set; }
        public int VolumeSizeInGb { get; set; }
    }

    /// <summary>
    /// Non-nullable doubles, so a group with no capacity data can only show 0.
    /// </summary>
    public class GroupDesiredCapacity
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class AutoScalingGroupStatistics
    {
        public GroupDesiredCapacity GroupDesiredCapacity { get; set; }
    }

    public class AutoScalingGroup
    {
        public string Region { get; set; }
        public string Arn { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// MinSize, MaxSize and DesiredCapacity are set independently. Nothing checks MinSize &lt;=
        /// DesiredCapacity &lt;= MaxSize.
        /// </summary>
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
        public int DesiredCapacity { get; set; }
        /// <summary>
        /// Plain id strings, not Instance references. Nothing checks that each one names an entry
        /// in Ec2.Instances.
        /// </summary>
        public List<string> InstanceIds { get; set; }
        public AutoScalingGroupStatistics Statistics { get; set; }
    }

    public class RequestCount
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class EstimatedProcessedBytes
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// V1 carries EstimatedProcessedBytes as non-nullable double, while V2 uses the nullable
    /// ProcessedBytes.
    /// </summary>
    public class LoadBalancerV1Statistics
    {
        public RequestCount RequestCount { get; set; }
        public EstimatedProcessedBytes EstimatedProcessedBytes { get; set; }
    }

    public class LoadBalancersV1
    {
        public string Region { get; set; }
        public string Name { get; set; }
        public List<string> InstanceIds { get; set; }
        public LoadBalancerV1Statistics Statistics { get; set; }
    }

    public class ProcessedBytes
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    /// <summary>
    /// Holds object values, while the other two V2 metrics use double? and double.
    /// </summary>
    public class NewConnectionCount
    {
        public object Minimum { get; set; }
        public object Average { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>
    /// Same shape as RequestCount but a separate type, so request counts cannot be moved between V1
    /// and V2 statistics without copying the fields.
    /// </summary>
    public class LoadBalancerV2RequestCount
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class LoadBalancerV2Statistics
    {
        public ProcessedBytes ProcessedBytes { get; set; }
        public NewConnectionCount NewConnectionCount { get; set; }
        public LoadBalancerV2RequestCount RequestCount { get; set; }
    }

    public class LoadBalancersV2
    {
        public string Region { get; set; }
        public string Arn { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// TargetGroupNames and InstanceIds are two independent lists; no index relates an id to a
        /// group.
        /// </summary>
        public List<string> TargetGroupNames { get; set; }
        public List<string> InstanceIds { get; set; }
        public LoadBalancerV2Statistics Statistics { get; set; }
    }

    /// <summary>
    /// StartTime and State are plain strings, so a caller that needs a time must parse StartTime
    /// itself. VolumeSizeGb lacks the "In" used by Snapshot.VolumeSizeInGb.
    /// </summary>
    public class Ec2VolumeSnapshot
    {
        public string VolumeId { get; set; }
        public int VolumeSizeGb { get; set; }
        public string SnapshotId { get; set; }
        public string StartTime { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// The seven lists are independent and each may be null. Entries relate to one another only
    /// through the id strings they share.
    /// </summary>
    public class Ec2
    {
        public List<Instance> Instances { get; set; }
        public List<OrphanedEbsVolume> OrphanedEbsVolumes { get; set; }
        public List<OrphanedSnapshot> OrphanedSnapshots { get; set; }
        public List<AutoScalingGroup> AutoScalingGroups { get; set; }
        public List<LoadBalancersV1> LoadBalancersV1 { get; set; }
        public List<LoadBalancersV2> LoadBalancersV2 { get; set; }
        public List<Ec2VolumeSnapshot> Ec2VolumeSnapshots { get; set; }
    }
}
