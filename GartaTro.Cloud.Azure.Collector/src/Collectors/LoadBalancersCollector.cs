using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.LoadBalancers;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Network.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class LoadBalancersCollector : CollectorBase<INetworkManagementClient, LoadBalancersResponse>
    {
        public LoadBalancersCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateNetwork())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.LoadBalancers;

        protected override LoadBalancersResponse NewResponse() => new LoadBalancersResponse();

        protected override async Task CollectAsync(LoadBalancersResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.LoadBalancers.ListAllAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.LoadBalancers.ListAllNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
