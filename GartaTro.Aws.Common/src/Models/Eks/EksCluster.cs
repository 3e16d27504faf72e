/*
 * Describes one EKS cluster: its version, status, endpoint access flags, service CIDR and role,
 * plus its node groups, Fargate profiles and add-ons.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Eks
{
    public class EksCluster
    {
        public string ClusterName { get; set; }
        public string ClusterArn { get; set; }
        public string Version { get; set; }
        public string PlatformVersion { get; set; }
        public string Status { get; set; }
        public string VcpId { get; set; }
        public bool EndpointPublicAccess { get; set; }
        public bool EndpointPrivateAccess { get; set; }
        public string ServiceIpCidr { get; set; }
        public string RoleArn { get; set; }

        /// <summary>
        /// None of these three lists has an initializer, so each stays null until assigned.
        /// </summary>
        public List<EksNodeGroup> NodeGroups { get; set; }
        public List<EksFargateProfile> FargateProfiles { get; set; }
        public List<EksAddon> Addons { get; set; }
    }
}
