using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Network.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.LoadBalancers
{
    /// <summary>
    /// Load balancers of the subscription, with their frontend IP configurations and backend pools.
    /// </summary>
    public class LoadBalancersResponse : ResourceListResponse<LoadBalancerInner>
    {
        public LoadBalancersResponse() : base(AzureResourceGroup.LoadBalancers)
        {
        }
    }
}
