/*
 * Turns the collected EC2 instances into spreadsheet rows, one per instance with a non-blank name.
 * Each row combines instance, type, disk and first-network-interface data. When the instance
 * belongs to an auto scaling group, the row also gets that group's name, ARN and size limits.
 * GetRows builds each row, calls CalculateDiskUsed for the disk column and
 * FillAutoScalingProperties to add group data, then sorts the rows by group name.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using AwsInstance = GartaTro.Aws.Common.Models.Instance;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class Ec2InstancesDataSource : ISheetDataSource<Ec2Instance>
    {
        public IList<Ec2Instance> GetRows(AwsRoot awsRoot)
        {
            var instances = new List<Ec2Instance>();

            List<AutoScalingGroup> autoscalingGroups = awsRoot.Resources.Ec2.AutoScalingGroups;
            foreach (AwsInstance item in awsRoot.Resources.Ec2.Instances)
            {
                // Instances whose Name is null, empty or whitespace produce no row.
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    // Network fields come from the first network interface only; with none,
                    // FirstOrDefault returns null and the ?. operator leaves these fields null.
                    var instanceRow = new Ec2Instance
                    {
                        Name = item.Name,
                        InstanceId = item.InstanceId,
                        State = item.State,
                        Type = item.InstanceType.Name,
                        CpuCores = item.CpuCores,
                        ThreadsPerCpuCore = item.ThreadsPerCpuCore,
                        MemoryInMb = item.InstanceType.MemoryInMb,
                        DiskUsedInMb = CalculateDiskUsed(item),
                        ImageId = item.ImageId,
                        Tenancy = item.Tenancy,
                        Region = item.Region,
                        AvailabilityZone = item.AvailabilityZone,
                        VpcId = item.VpcId,
                        SubnetId = item.NetworkInterfaces.FirstOrDefault()?.SubnetId,
                        PublicDns = item.NetworkInterfaces.FirstOrDefault()?.PublicDns,
                        PrivateDns = item.NetworkInterfaces.FirstOrDefault()?.PrivateDns,
                        PublicIp = item.NetworkInterfaces.FirstOrDefault()?.PublicIp,
                        PrivateIp = item.NetworkInterfaces.FirstOrDefault()?.PrivateIp,
                    };
                    FillAutoScalingProperties(autoscalingGroups, item, instanceRow);

                    instances.Add(instanceRow);
                }
            }

            // OrderBy is stable and the default string comparer puts null first, so instances
            // outside any auto scaling group come first in collection order, followed by grouped
            // ones ordered by group name.
            return instances
                    .OrderBy(i => i.AutoscalingGroupName)
                    .ToList();
        }

        private static string CalculateDiskUsed(AwsInstance awsInstance)
        {
            long? diskSize = awsInstance.DiskUsed.Sum(x => x.SizeInBytes);
            // An empty disk list sums to 0 and, like a zero total, gives "N/A" instead of a size
            // converted from bytes to MiB.
            if (diskSize.HasValue && diskSize > 0)
            {
                return UnitConverter.Convert(diskSize.Value, Metric.B, Metric.MiB).ToString();
            }

            return "N/A";
        }

        private void FillAutoScalingProperties(List<AutoScalingGroup> autoscalingGroups, AwsInstance item, Ec2Instance ec2Row)
        {
            // Only the first group listing the instance id is used; with no match, the row's auto
            // scaling fields keep their defaults.
            AutoScalingGroup autoScalingGroup = autoscalingGroups.FirstOrDefault(x => x.InstanceIds.Contains(item.InstanceId));
            if (autoScalingGroup != null)
            {
                ec2Row.AutoscalingGroupName = autoScalingGroup.Name;
                ec2Row.AutoscalingGroupArn = autoScalingGroup.Arn;
                ec2Row.AutoscalingGroupMin = autoScalingGroup.MinSize;
                ec2Row.AutoscalingGroupMax = autoScalingGroup.MaxSize;
                ec2Row.AutoscalingGroupDesired = autoScalingGroup.DesiredCapacity;
            }
        }
    }
}
