/*
 * Describes one EKS Fargate profile and its selectors. Each selector is a namespace with a map of
 * labels.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Eks
{
    public class EksFargateProfile
    {
        public string FargateProfileName { get; set; }
        public string FargateProfileArn { get; set; }
        public string ClusterName { get; set; }
        public string Status { get; set; }
        public string PodExecutionRoleArn { get; set; }
        public List<EksFargateProfileSelector> Selectors { get; set; }
    }

    public class EksFargateProfileSelector
    {
        public string NameSpace { get; set; }
        /// <summary>
        /// Adding a duplicate key to this Dictionary throws, while setting it through the indexer
        /// overwrites the old value.
        /// </summary>
        public Dictionary<string, string> Labels { get; set; }
    }
}
