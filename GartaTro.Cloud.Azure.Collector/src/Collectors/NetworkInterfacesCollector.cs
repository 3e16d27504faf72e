using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.NetworkInterfaces;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Network.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class NetworkInterfacesCollector : CollectorBase<INetworkManagementClient, NetworkInterfacesResponse>
    {
        public NetworkInterfacesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateNetwork())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.NetworkInterfaces;

        protected override NetworkInterfacesResponse NewResponse() => new NetworkInterfacesResponse();

        protected override async Task CollectAsync(NetworkInterfacesResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.NetworkInterfaces.ListAllAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.NetworkInterfaces.ListAllNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
