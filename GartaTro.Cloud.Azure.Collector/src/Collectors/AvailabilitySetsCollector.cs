using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.AvailabilitySets;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Compute.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class AvailabilitySetsCollector : CollectorBase<IComputeManagementClient, AvailabilitySetsResponse>
    {
        public AvailabilitySetsCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateCompute())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.AvailabilitySets;

        protected override AvailabilitySetsResponse NewResponse() => new AvailabilitySetsResponse();

        protected override async Task CollectAsync(AvailabilitySetsResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.AvailabilitySets.ListBySubscriptionAsync(cancellationToken: cancellationToken)
                                          .AllPagesAsync(link => Client.AvailabilitySets.ListBySubscriptionNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
