using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.ContainerGroups;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.ContainerInstance.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class ContainerGroupsCollector : CollectorBase<IContainerInstanceManagementClient, ContainerGroupsResponse>
    {
        public ContainerGroupsCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateContainerInstance())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.ContainerGroups;

        protected override ContainerGroupsResponse NewResponse() => new ContainerGroupsResponse();

        protected override async Task CollectAsync(ContainerGroupsResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.ContainerGroups.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.ContainerGroups.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
