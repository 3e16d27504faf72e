/*
 * Defines one row of the EKS Node Groups sheet. It holds the node group's identity, version,
 * status, scaling bounds, instance and launch template settings, AMI type, node role and health.
 * Most columns are text. The three scaling sizes and the disk size are tagged DataType.Number.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EKS Node Groups", false, true)]
    public class EksNodeGroup
    {
        [Column("Node Group Name")]
        public string NodeGroupName { get; set; }

        [Column("Node Group ARN")]
        public string NodeGroupArn { get; set; }

        [Column("Cluster Name")]
        public string ClusterName { get; set; }

        [Column("Version")]
        public string Version { get; set; }

        [Column("Status")]
        public string Status { get; set; }

        [Column("Capacity Type")]
        public string CapacityType { get; set; }

        [Column("Auto Scaling Group Name")]
        public string AutoScalingGroupName { get; set; }

        /// <summary>
        /// Minimum, maximum and desired sizes are all int node counts.
        /// </summary>
        [Column("Scaling Min Size", DataType.Number)]
        public int ScalingMinSize { get; set; }

        [Column("Scaling Max Size", DataType.Number)]
        public int ScalingMaxSize { get; set; }

        [Column("Desired Size", DataType.Number)]
        public int DesiredSize { get; set; }

        [Column("Instance Type")]
        public string InstanceType { get; set; }

        /// <summary>
        /// Unlike the int scaling columns, this one is a double. Its column title carries no unit,
        /// even though the property name ends in MB.
        /// </summary>
        [Column("Disk Size", DataType.Number)]
        public double DiskSizeMB { get; set; }

        [Column("Launch Template Name")]
        public string LaunchTemplateName { get; set; }

        [Column("Launch Template Id")]
        public string LaunchTemplateId { get; set; }

        [Column("Launch Template Version")]
        public string LaunchTemplateVersion { get; set; }

        [Column("AMI Type")]
        public string AmiType { get; set; }

        [Column("Node Role")]
        public string NodeRole { get; set; }

        [Column("Health")]
        public string Health { get; set; }

    }
}
