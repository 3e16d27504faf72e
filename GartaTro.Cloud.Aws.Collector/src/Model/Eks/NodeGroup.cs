/*
 * Describes one EKS node group. It holds its cluster, its capacity type, its auto scaling groups,
 * its scaling sizes, its instance types, disk and launch template, its AMI type and node role, and
 * its issues.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class NodeGroup
    {
        public string ClusterName
        {
            get; set;
        }

        public string NodeGroupName
        {
            get; set;
        }

        public string NodeGroupArn
        {
            get; set;
        }

        public string Version
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string CapacityType
        {
            get; set;
        }

        /// <summary>
        /// This list, InstanceType and Issues have setters and no initializers, so each stays null
        /// until it is assigned.
        /// </summary>
        public List<EksAutoScalingGroup> AutoScalingGroups { get; set; }

        public int ScalingMinSize
        {
            get; set;
        }

        public int ScalingMaxSize
        {
            get; set;
        }

        public int DesiredSize
        {
            get; set;
        }

        /// <summary>
        /// Despite its singular name, this is a list, so a node group can name several instance
        /// types.
        /// </summary>
        public List<string> InstanceType { get; set; }

        /// <summary>
        /// The disk size is held as a long, while the scaling sizes above are ints.
        /// </summary>
        public long DiskSize
        {
            get; set;
        }

        public string LaunchTemplateName
        {
            get; set;
        }

        public string LaunchTemplateId
        {
            get; set;
        }

        public string LaunchTemplateVersion
        {
            get; set;
        }

        public string AmiType
        {
            get; set;
        }

        public string NodeRole
        {
            get; set;
        }

        public List<EksIssue> Issues { get; set; }
    }
}
