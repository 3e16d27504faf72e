using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.AppService.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.Websites
{
    /// <summary>
    /// Web apps and function apps of the subscription.
    /// </summary>
    public class WebsitesResponse : ResourceListResponse<SiteInner>
    {
        public WebsitesResponse() : base(AzureResourceGroup.Websites)
        {
        }
    }
}
