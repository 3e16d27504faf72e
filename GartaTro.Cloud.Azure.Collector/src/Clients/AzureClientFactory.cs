using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.AppService.Fluent;
using Microsoft.Azure.Management.Compute.Fluent;
using Microsoft.Azure.Management.ContainerInstance.Fluent;
using Microsoft.Azure.Management.ContainerRegistry.Fluent;
using Microsoft.Azure.Management.ContainerService.Fluent;
using Microsoft.Azure.Management.Network.Fluent;
using Microsoft.Azure.Management.ResourceManager.Fluent;
using Microsoft.Azure.Management.ResourceManager.Fluent.Authentication;
using Microsoft.Azure.Management.ResourceManager.Fluent.Core;
using Microsoft.Azure.Management.Sql.Fluent;
using Microsoft.Azure.Management.Storage.Fluent;

namespace GartaTro.Cloud.Azure.Collector.Clients
{
    public class AzureClientFactory : IAzureClientFactory
    {
        private readonly ILogger _logger;
        private readonly Credentials _credentials;
        private readonly AzureCredentials _azureCredentials;

        public AzureClientFactory(ILogger logger, Credentials credentials)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(credentials, nameof(credentials));

            _logger = logger;
            _credentials = credentials;
            // One credentials object for every client, so the sign-in token is fetched once.
            _azureCredentials = ToAzureCredentials(credentials);
        }

        /// <summary>
        /// Service principal credentials for the public Azure cloud (its sign-in and Resource
        /// Manager hosts).
        /// </summary>
        internal static AzureCredentials ToAzureCredentials(Credentials credentials)
        {
            return SdkContext.AzureCredentialsFactory.FromServicePrincipal(credentials.ClientId,
                                                                          credentials.ClientSecret,
                                                                          credentials.TenantId,
                                                                          AzureEnvironment.AzureGlobalCloud);
        }

        /// <summary>
        /// A client pipeline of its own for each service client, since disposing a client disposes
        /// its pipeline.
        /// </summary>
        internal static RestClient CreateRestClient(AzureCredentials credentials)
        {
            return RestClient.Configure()
                             .WithEnvironment(AzureEnvironment.AzureGlobalCloud)
                             .WithCredentials(credentials)
                             .Build();
        }

        private RestClient NewRestClient(string service)
        {
            _logger.Log(LogLevel.Debug, $"Creating {service} client for subscription {_credentials.SubscriptionId}");
            return CreateRestClient(_azureCredentials);
        }

        public IComputeManagementClient CreateCompute() =>
            new ComputeManagementClient(NewRestClient("Compute")) { SubscriptionId = _credentials.SubscriptionId };

        public INetworkManagementClient CreateNetwork() =>
            new NetworkManagementClient(NewRestClient("Network")) { SubscriptionId = _credentials.SubscriptionId };

        public IStorageManagementClient CreateStorage() =>
            new StorageManagementClient(NewRestClient("Storage")) { SubscriptionId = _credentials.SubscriptionId };

        public ISqlManagementClient CreateSql() =>
            new SqlManagementClient(NewRestClient("Sql")) { SubscriptionId = _credentials.SubscriptionId };

        public IContainerServiceManagementClient CreateContainerService() =>
            new ContainerServiceManagementClient(NewRestClient("ContainerService")) { SubscriptionId = _credentials.SubscriptionId };

        public IContainerRegistryManagementClient CreateContainerRegistry() =>
            new ContainerRegistryManagementClient(NewRestClient("ContainerRegistry")) { SubscriptionId = _credentials.SubscriptionId };

        public IContainerInstanceManagementClient CreateContainerInstance() =>
            new ContainerInstanceManagementClient(NewRestClient("ContainerInstance")) { SubscriptionId = _credentials.SubscriptionId };

        public IWebSiteManagementClient CreateWebSite() =>
            new WebSiteManagementClient(NewRestClient("WebSite")) { SubscriptionId = _credentials.SubscriptionId };
    }
}
