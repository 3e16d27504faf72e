using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.VirtualNetworks;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Network.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class VirtualNetworksCollector : CollectorBase<INetworkManagementClient, VirtualNetworksResponse>
    {
        public VirtualNetworksCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateNetwork())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.VirtualNetworks;

        protected override VirtualNetworksResponse NewResponse() => new VirtualNetworksResponse();

        protected override async Task CollectAsync(VirtualNetworksResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.VirtualNetworks.ListAllAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.VirtualNetworks.ListAllNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
