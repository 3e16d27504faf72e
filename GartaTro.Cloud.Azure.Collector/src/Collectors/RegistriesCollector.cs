using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.Registries;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.ContainerRegistry.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class RegistriesCollector : CollectorBase<IContainerRegistryManagementClient, RegistriesResponse>
    {
        public RegistriesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateContainerRegistry())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.Registries;

        protected override RegistriesResponse NewResponse() => new RegistriesResponse();

        protected override async Task CollectAsync(RegistriesResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.Registries.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.Registries.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
