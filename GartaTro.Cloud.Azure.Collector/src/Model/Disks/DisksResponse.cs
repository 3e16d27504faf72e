using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Compute.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.Disks
{
    /// <summary>
    /// Managed disks of the subscription.
    /// </summary>
    public class DisksResponse : ResourceListResponse<DiskInner>
    {
        public DisksResponse() : base(AzureResourceGroup.Disks)
        {
        }
    }
}
