using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Network.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.NetworkInterfaces
{
    /// <summary>
    /// Network interfaces of the subscription, with their IP configurations and the machine each belongs to.
    /// </summary>
    public class NetworkInterfacesResponse : ResourceListResponse<NetworkInterfaceInner>
    {
        public NetworkInterfacesResponse() : base(AzureResourceGroup.NetworkInterfaces)
        {
        }
    }
}
