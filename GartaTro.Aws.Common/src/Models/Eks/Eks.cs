/*
 * Holds EKS clusters; the list stays null until something assigns it.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Eks
{
    public class Eks
    {
        public List<EksCluster> Clusters { get; set; }
    }
}
