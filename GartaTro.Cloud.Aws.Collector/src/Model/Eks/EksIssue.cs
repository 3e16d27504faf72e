/*
 * Holds one EKS issue: a code, a message and the ids of the resources it concerns.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class EksIssue
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public List<string> ResourceIds { get; set; }
    }
}
