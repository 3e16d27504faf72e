using Microsoft.Azure.Management.AppService.Fluent;
using Microsoft.Azure.Management.Compute.Fluent;
using Microsoft.Azure.Management.ContainerInstance.Fluent;
using Microsoft.Azure.Management.ContainerRegistry.Fluent;
using Microsoft.Azure.Management.ContainerService.Fluent;
using Microsoft.Azure.Management.Network.Fluent;
using Microsoft.Azure.Management.Sql.Fluent;
using Microsoft.Azure.Management.Storage.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Clients
{
    /// <summary>
    /// Creates one Resource Manager client per service, signed in with the collector's service
    /// principal and bound to its subscription; the caller owns each client and must dispose it.
    /// </summary>
    public interface IAzureClientFactory
    {
        IComputeManagementClient CreateCompute();
        INetworkManagementClient CreateNetwork();
        IStorageManagementClient CreateStorage();
        ISqlManagementClient CreateSql();
        IContainerServiceManagementClient CreateContainerService();
        IContainerRegistryManagementClient CreateContainerRegistry();
        IContainerInstanceManagementClient CreateContainerInstance();
        IWebSiteManagementClient CreateWebSite();
    }
}
