/*
 * Extension methods that turn AWS SDK responses into the collector's own model objects: EC2
 * instances, instance types, EBS volumes and snapshots, CloudWatch metric data, auto scaling
 * groups, and classic and v2 load balancers. Volumes have to be converted first, because instance
 * and snapshot conversion look up those same volume objects by id and change them, marking them
 * attached or boot and adding snapshots to them. The orphan filters read those changes, so they
 * mean something only after the other conversions have been enumerated. Several conversions are
 * deferred LINQ projections that check the cancellation token for each element as it is produced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Amazon;
using Amazon.CloudWatch.Model;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.ElasticLoadBalancing.Model;
using Amazon.ElasticLoadBalancingV2.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Ec2;
using GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch;
using Metric = Amazon.CloudWatch.Model.Metric;
using TargetGroup = Amazon.ElasticLoadBalancingV2.Model.TargetGroup;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Ec2
{
    internal static class Ec2MapperExtensions
    {
        /// <summary>
        /// Flattens the response, since one reservation can hold several instances.
        /// </summary>
        public static IEnumerable<Amazon.EC2.Model.Instance> GetInstances(this DescribeInstancesResponse response)
        {
            return response.Reservations.SelectMany(r => r.Instances);
        }

        public static GartaTro.Cloud.Aws.Collector.Model.Ec2.Ec2Instance Convert(
         this Amazon.EC2.Model.Instance instance,
         RegionEndpoint region,
         IEnumerable<EbsVolume> ebsVolumes,
         CancellationToken cancellationToken)
        {
            // A missing Name tag gives a null Name, but SingleOrDefault throws if the instance has
            // two tags keyed "Name"; absent CPU option counts become 0.
            var ec2Instance = new Ec2Instance
            {
                Region = region.SystemName,
                InstanceId = instance.InstanceId,
                Name = instance.Tags.SingleOrDefault(t => t.Key == "Name")?.Value,
                State = instance.State.Name.Value,
                Architecture = instance.Architecture.Value,
                CpuCores = instance.CpuOptions.CoreCount.GetValueOrDefault(),
                ThreadsPerCpuCore = instance.CpuOptions.ThreadsPerCore.GetValueOrDefault(),
                CapacityReservationId = instance.CapacityReservationId,
                ImageId = instance.ImageId,
                EnhancedMonitoringEnabled = instance.Monitoring.State == MonitoringState.Enabled,
                AvailabilityZone = instance.Placement.AvailabilityZone,
                Tenancy = instance.Placement.Tenancy.Value,
                SubnetId = instance.SubnetId,
                VpcId = instance.VpcId
            };

            // AddRange enumerates the projection at once, so cancellation is checked per interface
            // while Convert runs; Association is null-checked because interfaces without a public
            // address have none.
            ec2Instance.NetworkInterfaces.AddRange(instance.NetworkInterfaces.Select(n =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return new Ec2NetworkInterface
                {
                    PublicDns = n.Association?.PublicDnsName,
                    PublicIp = n.Association?.PublicIp,
                    PrivateDns = n.PrivateDnsName,
                    PrivateIp = n.PrivateIpAddress,
                    SubnetId = n.SubnetId,
                    VpcId = n.VpcId
                };
            }));

            // Single throws unless ebsVolumes holds exactly one volume per mapped id. Because it
            // re-enumerates ebsVolumes for each mapping, a deferred sequence from the volume
            // Convert would build fresh objects each time, and the flags set here would be lost.
            // Callers should pass a materialized collection so the changed objects are the ones
            // later given to GetOrphanedVolumes.
            ec2Instance.Volumes.AddRange(instance.BlockDeviceMappings.Select(b =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var ebsVolume = ebsVolumes.Single(v => v.VolumeId == b.Ebs.VolumeId);
                ebsVolume.IsAttached = true;
                // A volume is the boot volume when its device name equals the instance's root
                // device name, e.g. "/dev/xvda" against a RootDeviceName of "/dev/xvda".
                ebsVolume.IsBoot = b.DeviceName == instance.RootDeviceName;
                return ebsVolume;
            }));
          
            return ec2Instance;
        }

        /// <summary>
        /// Every key must be present in stats, otherwise the indexer throws KeyNotFoundException.
        /// CPU utilization is stored as is, while the four disk counters go through PerSecond with
        /// the five-minute constant and are then turned into longs.
        /// </summary>
        public static void Set(this Ec2InstanceStats instanceStats, Dictionary<string, MetricStats<double?>> stats)
        {
            instanceStats.CpuUtilization = stats["CPUUtilization"];
            instanceStats.DiskReadIops = stats["DiskReadOps"].PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
            instanceStats.DiskWriteIops = stats["DiskWriteOps"].PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
            instanceStats.DiskReadBytesPerSec = stats["DiskReadBytes"].PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
            instanceStats.DiskWriteBytesPerSec = stats["DiskWriteBytes"].PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
        }

        /// <summary>
        /// Stores the memory statistics unchanged.
        /// </summary>
        public static void SetMemory(this Ec2InstanceStats instanceStats, MetricStats<double?> memoryStats)
        {
            instanceStats.MemoryUsedPercent = memoryStats;
        }

        public static void SetInstanceType(this Ec2Instance instance, Ec2InstanceType instanceType)
        {
            instance.InstanceType = instanceType;
        }

        /// <summary>
        /// Single throws unless the response describes exactly one instance type, so the request
        /// must ask for one type only. Missing memory or CPU figures become 0.
        /// </summary>
        public static Ec2InstanceType Convert(this DescribeInstanceTypesResponse response)
        {
            var instanceType = response.InstanceTypes.Single();
            return new Ec2InstanceType
            {
                Name = instanceType.InstanceType.Value,
                MemoryInMb = instanceType.MemoryInfo.SizeInMiB.GetValueOrDefault(),
                DefaultCpuCores = instanceType.VCpuInfo.DefaultCores.GetValueOrDefault(),
                DefaultThreadsPerCpuCore = instanceType.VCpuInfo.DefaultThreadsPerCore.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Deferred: each enumeration creates new EbsVolume objects, so materialize the result
        /// before it is passed to the instance and snapshot conversions that mark volumes.
        /// </summary>
        public static IEnumerable<EbsVolume> Convert(this DescribeVolumesResponse response, RegionEndpoint region, CancellationToken cancellationToken)
        {
            return response.Volumes.Select(v =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return v.Convert(region);
            });
        }

        /// <summary>
        /// Missing values default to false or 0, so a volume that reports no IOPS shows a
        /// PeakSupportedIops of 0.
        /// </summary>
        public static EbsVolume Convert(this Volume volume, RegionEndpoint region)
        {
            return new EbsVolume
            {
                Region = region.SystemName,
                AvailabilityZone = volume.AvailabilityZone,
                VolumeId = volume.VolumeId,
                Encrypted = volume.Encrypted.GetValueOrDefault(),
                PeakSupportedIops = volume.Iops.GetValueOrDefault(),
                SizeInGb = volume.Size.GetValueOrDefault(),
                CreatedFromSnapshotId = volume.SnapshotId,
                VolumeType = volume.VolumeType.Value,
            };
        }

        /// <summary>
        /// Appends to the instance's existing DiskUsed list, so calling it twice duplicates the
        /// entries.
        /// </summary>
        public static void SetDiskUsedPercentMetrics(this Ec2Instance instance, IEnumerable<DiskUsedMetric> diskUsedMetrics)
        {
            instance.DiskUsed.AddRange(diskUsedMetrics);
        }

        /// <summary>
        /// Yields volumes that no instance's block device mappings marked attached; correct only
        /// after every instance in the region has been converted against this same set of volume
        /// objects.
        /// </summary>
        public static IEnumerable<EbsVolume> GetOrphanedVolumes(this IEnumerable<EbsVolume> ebsVolumes)
        {
            return ebsVolumes.Where(v => !v.IsAttached);
        }

        /// <summary>
        /// Each field reads three query results named prefix plus Minimum, Average or Maximum, e.g.
        /// "readIops" reads "readIopsMinimum", "readIopsAverage" and "readIopsMaximum". Byte counts
        /// go through PerSecond, idle time stays a double, and latency and IOPS only become longs.
        /// </summary>
        public static void Set(this EbsVolumeStats volumeStats, GetMetricDataResponse response)
        {
            volumeStats.VolumeReadBytesPerSec = response.GetMinAvgMaxStats("volumeReadBytes").PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
            volumeStats.VolumeWriteBytesPerSec = response.GetMinAvgMaxStats("volumeWriteBytes").PerSecond(CloudWatchConstants.SecondsInFiveMinutes).ToLong();
            volumeStats.VolumeIdleTime = response.GetMinAvgMaxStats("volumeIdleTime");
            volumeStats.ReadLatencyMicrosec = response.GetMinAvgMaxStats("readLatency").ToLong();
            volumeStats.ReadIops = response.GetMinAvgMaxStats("readIops").ToLong();
            volumeStats.WriteLatencyMicrosec = response.GetMinAvgMaxStats("writeLatency").ToLong();
            volumeStats.WriteIops = response.GetMinAvgMaxStats("writeIops").ToLong();
        }

        /// <summary>
        /// Builds one min/avg/max triple from three query results whose ids share the given prefix.
        /// </summary>
        private static MetricStats<double?> GetMinAvgMaxStats(this  GetMetricDataResponse response, string queryIdPrefix)
        {
            Utilities.Guard.ArgumentIsNotNull(response, nameof(response));

            return new MetricStats<double?>
            {
                Minimum = response.GetResult(queryIdPrefix + "Minimum").GetFirstValueOrDefault(),
                Average = response.GetResult(queryIdPrefix + "Average").GetFirstValueOrDefault(),
                Maximum = response.GetResult(queryIdPrefix + "Maximum").GetFirstValueOrDefault()
            };
        }

        /// <summary>
        /// Deferred, and each snapshot conversion adds to its volume's Snapshots list, so
        /// enumerating this result twice would add every snapshot to its volume twice. Enumerate it
        /// once or materialize it.
        /// </summary>
        public static IEnumerable<EbsSnapshot> Convert(
            this DescribeSnapshotsResponse response,
            RegionEndpoint region,
            IEnumerable<EbsVolume> ebsVolumes,
            CancellationToken cancellationToken)
        {
            return response.Snapshots.Select(s =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return s.Convert(region, ebsVolumes);
            });
        }

        public static EbsSnapshot Convert(this Snapshot snapshot, RegionEndpoint region, IEnumerable<EbsVolume> ebsVolumes)
        {
            var ebsSnapshot = new EbsSnapshot
            {
                Region = region.SystemName,
                SnapshotId = snapshot.SnapshotId,
                Description = snapshot.Description,
                VolumeSizeInGb = snapshot.VolumeSize.GetValueOrDefault()
            };

            // SingleOrDefault throws if ebsVolumes holds two volumes with the same id. When the
            // source volume is not among them, the result is null and Orphaned keeps whatever
            // value the new EbsSnapshot starts with.
            var existingVolume = ebsVolumes.SingleOrDefault(e => e.VolumeId == snapshot.VolumeId);
            if (existingVolume != null)
            {
                ebsSnapshot.Orphaned = false;
                existingVolume.Snapshots.Add(ebsSnapshot);
            }

            return ebsSnapshot;
        }

        /// <summary>
        /// Deferred filter on the Orphaned flag, which the snapshot conversion clears only for
        /// snapshots whose source volume was found.
        /// </summary>
        public static IEnumerable<EbsSnapshot> GetOrphanedSnapshots(this IEnumerable<EbsSnapshot> ebsSnapshots)
        {
            return ebsSnapshots.Where(s => s.Orphaned);
        }

        /// <summary>
        /// Deferred projection with a per-snapshot cancellation check; unlike the EbsSnapshot
        /// conversion, it leaves the volume objects untouched.
        /// </summary>
        public static IEnumerable<Ec2VolumeSnapshot> ConvertToEc2VolumeSnapshots(this DescribeSnapshotsResponse response,
            CancellationToken cancellationToken)
        {
            return response.Snapshots.Select(s =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return s.ConvertSnapshot();
            });
        }

        /// <summary>
        /// A missing StartTime is formatted from default(DateTime), and a missing State gives null
        /// instead of throwing.
        /// </summary>
        public static Ec2VolumeSnapshot ConvertSnapshot(this Snapshot snapshot)
        {
            return new Ec2VolumeSnapshot
            {
                VolumeId = snapshot.VolumeId,
                SnapshotId = snapshot.SnapshotId,
                VolumeSizeGb = snapshot.VolumeSize.GetValueOrDefault(),
                StartTime = snapshot.StartTime.GetValueOrDefault().ToString("yyyy/MM/dd H:mm zzz"),
                State = snapshot.State?.Value
            };
        }

        /// <summary>
        /// Used and size results are paired by query id, and used results without values are
        /// dropped. For Linux, the label comes from the result and the size value is total bytes.
        /// Otherwise the label is the "instance" dimension of the mapped metric, which must exist
        /// in queryIdToMetricMap. The used value is read as percent free, so 30 becomes 100 - 30 =
        /// 70 percent used, and the size value is free megabytes.
        /// </summary>
        public static IEnumerable<DiskUsedMetric> ConvertDiskUsedMetrics(
            this GetMetricDataResponse usedResponse,
            GetMetricDataResponse sizeResponse,
            bool isLinux,
            Dictionary<string, Metric> queryIdToMetricMap)
        {
            return usedResponse.MetricDataResults
                .Join(sizeResponse.MetricDataResults, ur => ur.Id, sr => sr.Id,
                    (ur, sr) => new {ur, sr})
                .Where(b => b.ur.Values.Count > 0)
                .OrderBy(b => b.ur.Label)
                .Select(b =>
                {
                    var diskMetric = new DiskUsedMetric
                    {
                        Label = isLinux ? b.ur.Label : queryIdToMetricMap[b.ur.Id].Dimensions.Single(d => d.Name == "instance").Value,
                        PercentUsed = isLinux ? b.ur.GetSingleValue() : 100 - b.ur.GetSingleValue(),
                        DiskTotalBytes = isLinux ? b.sr.GetSingleValueOrDefault() : (double?) null,
                        FreeMegabytes = isLinux ? (double?) null : b.sr.GetSingleValueOrDefault()
                    };

                    return diskMetric;
                });
        }

        /// <summary>
        /// Copies the capacity settings and the ids of the group's current members.
        /// </summary>
        public static AutoScalingGroup Convert(this Amazon.AutoScaling.Model.AutoScalingGroup group,
            RegionEndpoint region)
        {
            var autoScalingGroup = new AutoScalingGroup
            {
                Region = region.SystemName,
                Arn = group.AutoScalingGroupARN,
                Name = group.AutoScalingGroupName,
                MinSize = group.MinSize,
                MaxSize = group.MaxSize,
                DesiredCapacity = group.DesiredCapacity
            };

            autoScalingGroup.InstanceIds.AddRange(group.Instances.Select(i => i.InstanceId));

            return autoScalingGroup;
        }

        /// <summary>
        /// Stores the desired-capacity statistics unchanged.
        /// </summary>
        public static void Set(this AutoScalingGroupStats autoScalingStats, MetricStats<double?> capacityStats)
        {
            autoScalingStats.GroupDesiredCapacity = capacityStats;
        }

        /// <summary>
        /// Keeps only the name and the ids of the registered instances.
        /// </summary>
        public static LoadBalancerV1 Convert(this LoadBalancerDescription loadBalancer, RegionEndpoint region)
        {
            var loadBalancerV1 = new LoadBalancerV1
            {
                Region = region.SystemName,
                Name = loadBalancer.LoadBalancerName
            };

            loadBalancerV1.InstanceIds.AddRange(loadBalancer.Instances.Select(i => i.InstanceId));

            return loadBalancerV1;
        }

        /// <summary>
        /// Both keys must be present in stats, otherwise the indexer throws.
        /// </summary>
        public static void Set(this LoadBalancerV1Stats loadBalancerStats, Dictionary<string, MetricStats<double?>> stats)
        {
            loadBalancerStats.RequestCount = stats["RequestCount"];
            loadBalancerStats.EstimatedProcessedBytes = stats["EstimatedProcessedBytes"];
        }

        /// <summary>
        /// Instance ids are supplied by the caller, and only target group names are kept from the
        /// target groups.
        /// </summary>
        public static LoadBalancerV2 Convert(this Amazon.ElasticLoadBalancingV2.Model.LoadBalancer loadBalancer,
            TargetGroup[] targetGroups, IEnumerable<string> instanceIds, RegionEndpoint region)
        {
            var loadBalancerV1 = new LoadBalancerV2
            {
                Region = region.SystemName,
                Arn = loadBalancer.LoadBalancerArn,
                Name = loadBalancer.LoadBalancerName,
                Type = loadBalancer.Type.Value
            };

            loadBalancerV1.TargetGroupNames.AddRange(targetGroups.Select(tg => tg.TargetGroupName));
            loadBalancerV1.InstanceIds.AddRange(instanceIds);

            return loadBalancerV1;
        }

        /// <summary>
        /// Replaces any earlier Statistics object with a new one holding only processed bytes; the
        /// key must be present.
        /// </summary>
        public static void SetNlbStats(this LoadBalancerV2 loadBalancer, Dictionary<string, MetricStats<double?>> stats)
        {
            var nlbStats = new LoadBalancerV2NetStats();
            nlbStats.ProcessedBytes = stats["ProcessedBytes"];

            loadBalancer.Statistics = nlbStats;
        }

        /// <summary>
        /// Like SetNlbStats, this replaces Statistics, here with three required metrics.
        /// </summary>
        public static void SetAlbStats(this LoadBalancerV2 loadBalancer, Dictionary<string, MetricStats<double?>> stats)
        {
            var appStats = new LoadBalancerV2AppStats();
            appStats.NewConnectionCount = stats["NewConnectionCount"];
            appStats.ProcessedBytes = stats["ProcessedBytes"];
            appStats.RequestCount = stats["RequestCount"];

            loadBalancer.Statistics = appStats;
        }
    }
}
