/*
 * Describes one EKS Fargate profile with its cluster, status and pod execution role. Its selector
 * list is created with the profile and is filled in place.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class EksFargateProfile
    {
        public string ClusterName
        {
            get; set;
        }

        public string FargateProfileName
        {
            get; set;
        }

        public string FargateProfileArn
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string PodExecutionRoleArn
        {
            get; set;
        }

        public List<FargateSelector> Selectors
        {
            get;
        } = new List<FargateSelector>();
    }
}
