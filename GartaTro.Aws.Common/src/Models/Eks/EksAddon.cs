/*
 * Describes one EKS add-on and the issues reported for it. Each issue carries a code, a message
 * and the resource ids it names.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Eks
{
    public class EksAddon
    {
        public string ClusterName { get; set; }
        public string AddonName { get; set; }
        public string AddonArn { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public List<EksAddonIssue> Issues { get; set; }
    }

    public class EksAddonIssue
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public List<string> ResourceIds { get; set; }
    }
}
