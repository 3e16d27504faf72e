using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.PublicIPAddresses;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Network.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class PublicIPAddressesCollector : CollectorBase<INetworkManagementClient, PublicIPAddressesResponse>
    {
        public PublicIPAddressesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateNetwork())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.PublicIPAddresses;

        protected override PublicIPAddressesResponse NewResponse() => new PublicIPAddressesResponse();

        protected override async Task CollectAsync(PublicIPAddressesResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.PublicIPAddresses.ListAllAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.PublicIPAddresses.ListAllNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
