using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.Disks;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Compute.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class DisksCollector : CollectorBase<IComputeManagementClient, DisksResponse>
    {
        public DisksCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateCompute())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.Disks;

        protected override DisksResponse NewResponse() => new DisksResponse();

        protected override async Task CollectAsync(DisksResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.Disks.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.Disks.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
