using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.ContainerService.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.Kubernetes
{
    /// <summary>
    /// Managed Kubernetes clusters of the subscription.
    /// </summary>
    public class KubernetesResponse : ResourceListResponse<ManagedClusterInner>
    {
        public KubernetesResponse() : base(AzureResourceGroup.Kubernetes)
        {
        }
    }
}
