using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.Websites;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.AppService.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class WebsitesCollector : CollectorBase<IWebSiteManagementClient, WebsitesResponse>
    {
        public WebsitesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateWebSite())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.Websites;

        protected override WebsitesResponse NewResponse() => new WebsitesResponse();

        protected override async Task CollectAsync(WebsitesResponse response, CancellationToken cancellationToken)
        {
            response.Items.AddRange(await Client.WebApps.ListAsync(cancellationToken)
                                          .AllPagesAsync(link => Client.WebApps.ListNextAsync(link, cancellationToken))
                                          .ConfigureAwait(false));
        }
    }
}
