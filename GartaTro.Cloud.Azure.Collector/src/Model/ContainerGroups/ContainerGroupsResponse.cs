using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.ContainerInstance.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.ContainerGroups
{
    /// <summary>
    /// Container groups (container instances) of the subscription.
    /// </summary>
    public class ContainerGroupsResponse : ResourceListResponse<ContainerGroupInner>
    {
        public ContainerGroupsResponse() : base(AzureResourceGroup.ContainerGroups)
        {
        }
    }
}
