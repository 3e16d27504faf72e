using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.Databases;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.ResourceManager.Fluent.Core;
using Microsoft.Azure.Management.Sql.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class DatabasesCollector : CollectorBase<ISqlManagementClient, DatabasesResponse>
    {
        public DatabasesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateSql())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.Databases;

        protected override DatabasesResponse NewResponse() => new DatabasesResponse();

        protected override async Task CollectAsync(DatabasesResponse response, CancellationToken cancellationToken)
        {
            response.Servers.AddRange(await Client.Servers.ListAsync(cancellationToken)
                                                  .AllPagesAsync(link => Client.Servers.ListNextAsync(link, cancellationToken))
                                                  .ConfigureAwait(false));

            foreach (var server in response.Servers)
            {
                var resourceGroupName = ResourceUtils.GroupFromResourceId(server.Id);
                response.Databases.AddRange(await Client.Databases.ListByServerAsync(resourceGroupName, server.Name, cancellationToken: cancellationToken).ConfigureAwait(false));
                response.ElasticPools.AddRange(await Client.ElasticPools.ListByServerAsync(resourceGroupName, server.Name, cancellationToken).ConfigureAwait(false));
            }

            response.ManagedInstances.AddRange(await Client.ManagedInstances.ListAsync(cancellationToken)
                                                           .AllPagesAsync(link => Client.ManagedInstances.ListNextAsync(link, cancellationToken))
                                                           .ConfigureAwait(false));
        }
    }
}
