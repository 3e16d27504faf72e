/*
 * Describes one EKS add-on with its cluster, version and status. AddonIssues has a setter and no
 * initializer, so it stays null until it is assigned.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class EksAddon
    {
        public string ClusterName
        {
            get; set;
        }

        public string AddonName
        {
            get; set;
        }

        public string AddonArn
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

        public List<EksIssue> AddonIssues { get; set; }
    }
}
