using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    /// <summary>
    /// TotalItems has no setter and is never assigned here, so it always reports zero.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EksResponse : CollectorResponseBase
    {
        public override int TotalItems { get; }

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
