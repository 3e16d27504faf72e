using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Network.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.VirtualNetworks
{
    /// <summary>
    /// Virtual networks of the subscription, with their subnets.
    /// </summary>
    public class VirtualNetworksResponse : ResourceListResponse<VirtualNetworkInner>
    {
        public VirtualNetworksResponse() : base(AzureResourceGroup.VirtualNetworks)
        {
        }
    }
}
