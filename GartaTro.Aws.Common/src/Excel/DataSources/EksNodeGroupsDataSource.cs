/*
 * Flattens the node groups of all EKS clusters into EksNodeGroup rows. Node groups with a blank
 * AMI type are skipped. List-valued fields are reduced to their first entry, and the disk size is
 * converted to MiB. The rows are sorted by node group name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EksNodeGroupsDataSource : ISheetDataSource<EksNodeGroup>
    {
        public IList<EksNodeGroup> GetRows(AwsRoot awsRoot)
        {
            var nodeGroups = new List<EksNodeGroup>();

            IEnumerable<GartaTro.Aws.Common.Models.Eks.EksNodeGroup> eksNodeGroups = awsRoot?.Resources?.Eks?.Clusters?.SelectMany(c => c.NodeGroups);
            if (eksNodeGroups != null)
            {
                foreach (var nodeGroup in eksNodeGroups)
                {
                    if (string.IsNullOrWhiteSpace(nodeGroup.AmiType))
                    {
                        continue;
                    }

                    nodeGroups.Add(new EksNodeGroup
                    {
                        AmiType = nodeGroup.AmiType,
                        AutoScalingGroupName = nodeGroup.AutoScalingGroups?.FirstOrDefault()?.Name,
                        CapacityType = nodeGroup.CapacityType,
                        ClusterName = nodeGroup.ClusterName,
                        DesiredSize = nodeGroup.DesiredSize,
                        DiskSizeMB = UnitConverter.Convert(nodeGroup.DiskSize, Metric.GiB, Metric.MiB),
                        Health = nodeGroup.Health,
                        InstanceType = nodeGroup.InstanceType?.FirstOrDefault(),
                        LaunchTemplateId = nodeGroup.LaunchTemplateId,
                        LaunchTemplateName = nodeGroup.LaunchTemplateName,
                        LaunchTemplateVersion = nodeGroup.LaunchTemplateVersion,
                        NodeGroupArn = nodeGroup.NodeGroupArn,
                        NodeGroupName = nodeGroup.NodeGroupName,
                        NodeRole = nodeGroup.NodeRole,
                        ScalingMaxSize = nodeGroup.ScalingMaxSize,
                        ScalingMinSize = nodeGroup.ScalingMinSize,
                        Status = nodeGroup.Status,
                        Version = nodeGroup.Version
                    });
                }
            }

            // Rows with the same node group name keep the order in which they were flattened.
            return nodeGroups.OrderBy(n => n.NodeGroupName).ToList();
        }
    }
}
