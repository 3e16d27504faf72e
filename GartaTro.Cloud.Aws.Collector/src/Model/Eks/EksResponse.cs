/*
 * Holds a list of EKS clusters together with the Eks resource group and a caller-supplied status,
 * which are passed to the base class.
 */
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    /// <summary>
    /// TotalItems reports the number of clusters in the response.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EksResponse : CollectorResponseBase
    {
        /// <summary>
        /// Read from the list on every access, so it follows clusters added after construction.
        /// </summary>
        public override int TotalItems => Clusters.Count;

        /// <summary>
        /// Starts empty and has no setter, so callers fill this same list in place.
        /// </summary>
        public List<EksCluster> Clusters
        {
            get;
        } = new List<EksCluster>();

        public EksResponse(ResourceGroupStatus status)
            : base(AwsResourceGroup.Eks, status)
        {
        }
    }
}
