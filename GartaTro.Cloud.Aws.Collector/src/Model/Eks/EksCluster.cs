/*
 * Describes one EKS cluster with its version, network and endpoint access settings and role. It
 * also holds its Fargate profiles, node groups and add-ons.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class EksCluster
    {
        public string ClusterName
        {
            get; set;
        }

        public string ClusterArn
        {
            get; set;
        }

        public string Version
        {
            get; set;
        }

        public string PlatformVersion
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string VcpId
        {
            get; set;
        }

        public bool EndpointPublicAccess
        {
            get; set;
        }

        public bool EndpointPrivateAccess
        {
            get; set;
        }

        public string ServiceIpCidr
        {
            get; set;
        }

        public string RoleArn
        {
            get; set;
        }

        /// <summary>
        /// These three lists are created with the cluster and have no setter, so they are never
        /// null and are filled in place.
        /// </summary>
        public List<EksFargateProfile> FargateProfiles
        {
            get;
        } = new List<EksFargateProfile>();

        public List<NodeGroup> NodeGroups
        {
            get;
        } = new List<NodeGroup>();

        public List<EksAddon> Addons
        {
            get;
        } = new List<EksAddon>();
    }
}
