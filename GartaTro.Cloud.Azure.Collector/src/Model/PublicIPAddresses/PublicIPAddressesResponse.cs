using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Network.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.PublicIPAddresses
{
    /// <summary>
    /// Public IP addresses of the subscription.
    /// </summary>
    public class PublicIPAddressesResponse : ResourceListResponse<PublicIPAddressInner>
    {
        public PublicIPAddressesResponse() : base(AzureResourceGroup.PublicIPAddresses)
        {
        }
    }
}
