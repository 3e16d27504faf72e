using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.Kubernetes;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.ContainerService.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class KubernetesCollector : CollectorBase<IContainerServiceManagementClient, KubernetesResponse>
    {
        public KubernetesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateContainerService())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.Kubernetes;

        protected override KubernetesResponse NewResponse() => new KubernetesResponse();

        protected override async Task CollectAsync(KubernetesResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.ManagedClusters.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.ManagedClusters.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
