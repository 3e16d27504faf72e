/*
 * Copies EKS SDK records for clusters, Fargate profiles, node groups and add-ons into the
 * collector's model types through four Convert extension overloads. Each call builds a new model
 * object from one SDK object, with no shared state and no required call order. Nested parts are
 * read with null-conditional access, so a missing part becomes null, false or zero instead of
 * throwing. Selector, health issue and auto scaling group entries are copied one by one into model
 * items.
 */
using Amazon.RDS;
using Amazon.Runtime;
using System.Threading;
using GartaTro.Cloud.Aws.Collector.Model.Rds;
using System.Collections.Generic;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Eks;
using Amazon.EKS.Model;
using System;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Eks
{
    /// <summary>
    /// Maps EKS SDK records into the collector's inventory model; the cancellation tokens are
    /// accepted but no mapper reads them.
    /// </summary>
    static class EksMapperExtensions
    {
        /// <summary>
        /// A missing ResourcesVpcConfig gives a null VcpId and sets both endpoint flags to false,
        /// so false can mean either disabled or not reported. Status is stored as the enum's string
        /// value, or null when absent.
        /// </summary>
        public static EksCluster Convert(this Cluster awsCluster, CancellationToken cancellationToken)
        {
            return new EksCluster
            {
                ClusterName = awsCluster.Name,
                ClusterArn = awsCluster.Arn,
                PlatformVersion = awsCluster.PlatformVersion,
                RoleArn = awsCluster.RoleArn,
                Status = awsCluster.Status?.Value,
                Version = awsCluster.Version,
                VcpId = awsCluster.ResourcesVpcConfig?.VpcId,
                ServiceIpCidr = awsCluster.KubernetesNetworkConfig?.ServiceIpv4Cidr,
                EndpointPrivateAccess = awsCluster.ResourcesVpcConfig?.EndpointPrivateAccess ?? false,
                EndpointPublicAccess = awsCluster.ResourcesVpcConfig?.EndpointPublicAccess ?? false
            };
        }

        /// <summary>
        /// Status is taken as its string value, or null. The remaining fields are copied as they
        /// are.
        /// </summary>
        public static EksFargateProfile Convert(this FargateProfile awsFargateProfile, CancellationToken cancellationToken)
        {
            EksFargateProfile fargateProfile = new EksFargateProfile
            {
                FargateProfileName = awsFargateProfile.FargateProfileName,
                FargateProfileArn = awsFargateProfile.FargateProfileArn,
                Status = awsFargateProfile.Status?.Value,
                ClusterName = awsFargateProfile.ClusterName,
                PodExecutionRoleArn = awsFargateProfile.PodExecutionRoleArn
            };

            // A null selector list leaves the profile's own selector collection as constructed;
            // only the shown profile supplies items.
            if (awsFargateProfile.Selectors != null)
            {
                // Each SDK selector becomes one FargateSelector holding its namespace and labels,
                // in the order the SDK list gives them.
                foreach(var selector in awsFargateProfile.Selectors)
                {
                    fargateProfile.Selectors.Add(new FargateSelector {
                        NameSpace = selector.Namespace,
                        Labels = selector.Labels
                     });
                }
            }

            return fargateProfile;
        }

        /// <summary>
        /// When ScalingConfig is null, min, max and desired sizes all become 0, which looks the
        /// same as a real zero setting. Launch template fields become null when no template is set.
        /// </summary>
        public static NodeGroup Convert(this Nodegroup awsNodegroup, CancellationToken cancellationToken)
        {
            // Both lists start empty, so consumers get an empty list rather than null when health
            // or resource data is absent.
            NodeGroup nodegroup = new NodeGroup
            {
                ClusterName = awsNodegroup.ClusterName,
                NodeGroupName = awsNodegroup.NodegroupName,
                NodeGroupArn = awsNodegroup.NodegroupArn,
                Version = awsNodegroup.Version,
                Status = awsNodegroup.Status?.Value,
                CapacityType = awsNodegroup.CapacityType?.Value,
                ScalingMinSize = awsNodegroup.ScalingConfig?.MinSize ?? 0,
                ScalingMaxSize = awsNodegroup.ScalingConfig?.MaxSize ?? 0,
                DesiredSize = awsNodegroup.ScalingConfig?.DesiredSize ?? 0,
                DiskSize = awsNodegroup.DiskSize,
                LaunchTemplateId = awsNodegroup.LaunchTemplate?.Id,
                LaunchTemplateName = awsNodegroup.LaunchTemplate?.Name,
                LaunchTemplateVersion = awsNodegroup.LaunchTemplate?.Version,
                AmiType = awsNodegroup.AmiType?.Value,
                NodeRole = awsNodegroup.NodeRole,
                InstanceType = awsNodegroup.InstanceTypes,
                AutoScalingGroups = new List<EksAutoScalingGroup>(),
                Issues = new List<EksIssue>()
            };

            // This guard skips the loop when either Health or its Issues is null. Without it, the
            // foreach would throw on a null sequence.
            if (awsNodegroup.Health?.Issues != null)
            {
                foreach(var issue in awsNodegroup.Health?.Issues)
                {
                    nodegroup.Issues.Add(new EksIssue { 
                        Code = issue.Code,
                        Message = issue.Message,
                        ResourceIds = issue.ResourceIds
                    });
                }
            }

            // When Resources or its group list is null, AutoScalingGroups stays as the empty list
            // created above.
            if (awsNodegroup.Resources?.AutoScalingGroups != null)
            {
                // Only the group name is kept from each auto scaling group entry.
                foreach (var issue in awsNodegroup.Resources?.AutoScalingGroups)
                {
                    nodegroup.AutoScalingGroups.Add(new EksAutoScalingGroup
                    {
                        Name = issue.Name
                    });
                }
            }

            // The node group returned here has both of its lists non-null, even if they are empty.
            return nodegroup;
        }

        /// <summary>
        /// AddonVersion is mapped to Version, and Status is taken as its string value or null.
        /// </summary>
        public static EksAddon Convert(this Addon awsAddon, CancellationToken cancellationToken)
        {
            EksAddon addon = new EksAddon
            {
                ClusterName = awsAddon.ClusterName,
                AddonName = awsAddon.AddonName,
                AddonArn = awsAddon.AddonArn,
                Version = awsAddon.AddonVersion,
                Status = awsAddon.Status?.Value,
                AddonIssues = new List<EksIssue>()
            };

            // This uses the same null guard as for node groups, so an add-on with no health report
            // keeps an empty AddonIssues list.
            if (awsAddon.Health?.Issues != null)
            {
                foreach (var awsIssue in awsAddon.Health?.Issues)
                {
                    // Code, message and resource ids are copied per issue. The issue order follows
                    // the SDK list.
                    addon.AddonIssues.Add(new EksIssue
                    {
                        Code = awsIssue.Code,
                        Message = awsIssue.Message,
                        ResourceIds = awsIssue.ResourceIds
                    });
                }
            }

            return addon;
        }
        
    }
}
