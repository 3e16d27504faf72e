/*
 * Describes one EKS managed node group: its version, capacity type, Auto Scaling groups, scaling
 * bounds and desired size, instance types, disk size, launch template reference, AMI type, node
 * role and health.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Eks
{
    public class EksNodeGroup
    {
        public string NodeGroupName { get; set; }
        public string NodeGroupArn { get; set; }
        public string ClusterName { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string CapacityType { get; set; }
        public List<AutoScalingGroup> AutoScalingGroups { get; set; }
        /// <summary>
        /// The scaling bounds and desired size are ints that read 0 when unset. Nothing here
        /// requires min not to exceed desired, or desired not to exceed max.
        /// </summary>
        public int ScalingMinSize { get; set; }
        public int ScalingMaxSize { get; set; }
        public int DesiredSize { get; set; }
        /// <summary>
        /// A list of instance type strings that stays null until assigned.
        /// </summary>
        public List<string> InstanceType { get; set; }
        public long DiskSize { get; set; }
        public string LaunchTemplateName { get; set; }
        public string LaunchTemplateId { get; set; }
        public string LaunchTemplateVersion { get; set; }
        public string AmiType { get; set; }
        public string NodeRole { get; set; }
        public string Health { get; set; }
    }
}
