using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.ContainerRegistry.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.Registries
{
    /// <summary>
    /// Container registries of the subscription.
    /// </summary>
    public class RegistriesResponse : ResourceListResponse<RegistryInner>
    {
        public RegistriesResponse() : base(AzureResourceGroup.Registries)
        {
        }
    }
}
