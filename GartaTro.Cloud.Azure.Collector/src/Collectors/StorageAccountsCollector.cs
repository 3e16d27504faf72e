using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.StorageAccounts;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Storage.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class StorageAccountsCollector : CollectorBase<IStorageManagementClient, StorageAccountsResponse>
    {
        public StorageAccountsCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateStorage())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.StorageAccounts;

        protected override StorageAccountsResponse NewResponse() => new StorageAccountsResponse();

        protected override async Task CollectAsync(StorageAccountsResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.StorageAccounts.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.StorageAccounts.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
