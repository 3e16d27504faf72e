/*
 * Registers the client in two containers. The caller's collection gets the controllers and one
 * singleton IVSphereModelFactory. That factory owns a private inner collection holding the
 * facades, models and translators, so these are resolved only through the factory and never from
 * the caller's provider. When the outer provider first resolves the factory, it copies the host's
 * ILoggerFactory, if any, into the inner collection before the lazy dependencies are added. The
 * ignoreServerCertificateErrors flag passes through this chain to the HTTP handler and to both
 * port type factories.
 */
using System.Linq;
using System.Net.Http;
using GartaTro.vSphere.Client.Controllers;
using GartaTro.vSphere.Client.Controllers.Impl;
using GartaTro.vSphere.Client.Facades;
using GartaTro.vSphere.Client.Facades.Impl;
using GartaTro.vSphere.Client.Models;
using GartaTro.vSphere.Client.Models.Impl;
using GartaTro.vSphere.Client.Translators;
using GartaTro.vSphere.Client.Translators.Impl;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GartaTro.vSphere.Client.Infrastructure
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Controllers are transient, so every resolution creates a new instance. The method
        /// returns the same collection so calls can be chained.
        /// </summary>
        public static IServiceCollection AddVSphereClientDependencies(this IServiceCollection serviceCollection, bool ignoreServerCertificateErrors)
        {
            #region Controllers
            serviceCollection.AddTransient<IClientSessionController, ClientSessionController>();
            serviceCollection.AddTransient<IServiceContentController, ServiceContentController>();
            serviceCollection.AddTransient<IHostSystemController, HostSystemController>();
            serviceCollection.AddTransient<IVirtualMachineController, VirtualMachineController>();
            serviceCollection.AddTransient<IDatacenterController, DatacenterController>();
            serviceCollection.AddTransient<IDatastoreController, DatastoreController>();
            serviceCollection.AddTransient<IComputeResourceController, ComputeResourceController>();
            serviceCollection.AddTransient<IClusterComputeResourceController, ClusterComputeResourceController>();
            serviceCollection.AddTransient<IFolderController, FolderController>();
            serviceCollection.AddTransient<IManagedEntityController, ManagedEntityController>();
            serviceCollection.AddTransient<IVSphereSdkController, VSphereSdkController>();
            serviceCollection.AddTransient<IPerfMetricIdController, PerfMetricIdController>();
            serviceCollection.AddTransient<IPerfQuerySpecController, PerfQuerySpecController>();
            serviceCollection.AddTransient<IPerfEntityMetricController, PerfEntityMetricController>();
            serviceCollection.AddTransient<IVsanPerfQuerySpecController, VsanPerfQuerySpecController>();
            serviceCollection.AddTransient<IVsanPerfEntityMetricController, VsanPerfEntityMetricController>();
            #endregion Controllers

            // Build the model factory dependencies container only once ever in the DI lifecycle
            // Keep this singleton of the model factory alive
            serviceCollection.AddSingleton(serviceProvider =>
            {
                // A fresh collection keeps facades, models and translators out of the caller's
                // container, so the host cannot resolve or override them there.
                IServiceCollection serviceCollectionLocal = new ServiceCollection();
                // GetService returns null when the host has not registered logging; in that case
                // the inner collection falls back to its own logging below.
                ILoggerFactory loggerFactory = serviceProvider.GetService<ILoggerFactory>();

                if (loggerFactory != null)
                {
                    // Registering the host's instance lets inner loggers write to the host's
                    // providers. It also makes the ILoggerFactory check in
                    // AddVSphereLazyLoadedDependencies find a registration and skip AddLogging.
                    serviceCollectionLocal.AddSingleton(x => loggerFactory);
                }

                serviceCollectionLocal.AddVSphereLazyLoadedDependencies(ignoreServerCertificateErrors);

                // The cast makes the lambda's return type, and so the registered service type,
                // IVSphereModelFactory rather than the concrete class. The outer provider owns
                // this factory-created singleton and disposes it, and with it the inner provider,
                // when the outer provider is disposed.
                return (IVSphereModelFactory)new VSphereModelFactory(serviceCollectionLocal);
            });

            return serviceCollection;
        }

        /// <summary>
        /// Fills the inner collection used by VSphereModelFactory with everything the models need,
        /// and returns the same collection.
        /// </summary>
        internal static IServiceCollection AddVSphereLazyLoadedDependencies(this IServiceCollection serviceCollection, bool ignoreServerCertificateErrors)
        {
            // Adds the default logging services only when no ILoggerFactory descriptor exists, so
            // a host factory registered just before this call is kept.
            if (!serviceCollection.Any(sd => sd.ServiceType == typeof(ILoggerFactory)))
            {
                serviceCollection.AddLogging();
            }

            #region Facades
            // ConfigureHttpClientDefaults applies to every client made by the registered
            // IHttpClientFactory. The callback accepts a certificate when there are no SSL policy
            // errors; otherwise it accepts only when the flag is true. Example: with the flag
            // false, a self-signed server reports RemoteCertificateChainErrors, the callback
            // returns false, and the connection fails.
            serviceCollection.AddHttpClient().ConfigureHttpClientDefaults(httpClientBuilder =>
            {
                httpClientBuilder.ConfigurePrimaryHttpMessageHandler(() =>
                    new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (message, certificate, certificateChain, sslPolicyErrors) => (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None) || ignoreServerCertificateErrors
                    });
            });
            // Both port type factories are singletons and get the same certificate flag directly
            // through their constructors.
            serviceCollection.AddSingleton<IVimPortTypeFactory>(serviceProvider => new VimPortTypeFactory(ignoreServerCertificateErrors));
            serviceCollection.AddSingleton<IVsanhealthPortTypeFactory>(serviceProvider => new VsanhealthPortTypeFactory(ignoreServerCertificateErrors));
            // Facades are transient, so each model that depends on one gets its own instance.
            serviceCollection.AddTransient<IServiceContentFacade, ServiceContentFacade>();
            serviceCollection.AddTransient<IUserSessionFacade, UserSessionFacade>();
            serviceCollection.AddTransient<IVSphereSdkFacade, VSphereSdkFacade>();
            serviceCollection.AddTransient<ILicenseAssignmentManagerLicenseAssignmentFacade, LicenseAssignmentManagerLicenseAssignmentFacade>();
            serviceCollection.AddTransient<IVimClusterVsanVcDiskManagementSystemFacade, VimClusterVsanVcDiskManagementSystemFacade>();
            serviceCollection.AddTransient<IVsanSpaceReportSystemFacade, VsanSpaceReportSystemFacade>();
            #endregion Facades

            #region Models
            // Models are transient, so every VSphereModelFactory Get call returns a new model
            // instance.
            serviceCollection.AddTransient<IClientSessionModel, ClientSessionModel>();
            serviceCollection.AddTransient<IServiceContentModel, ServiceContentModel>();
            serviceCollection.AddTransient<IPerfProviderSummaryModel, PerfProviderSummaryModel>();
            serviceCollection.AddTransient<IHostSystemModel, HostSystemModel>();
            serviceCollection.AddTransient<IVirtualMachineModel, VirtualMachineModel>();
            serviceCollection.AddTransient<IDatacenterModel, DatacenterModel>();
            serviceCollection.AddTransient<IDatastoreModel, DatastoreModel>();
            serviceCollection.AddTransient<IComputeResourceModel, ComputeResourceModel>();
            serviceCollection.AddTransient<IClusterComputeResourceModel, ClusterComputeResourceModel>();
            serviceCollection.AddTransient<IFolderModel, FolderModel>();
            serviceCollection.AddTransient<IManagedEntityModel, ManagedEntityModel>();
            serviceCollection.AddTransient<IObjectContentModel, ObjectContentModel>();
            serviceCollection.AddTransient<IPropertyFilterSpecModel, PropertyFilterSpecModel>();
            serviceCollection.AddTransient<IVSphereSdkModel, VSphereSdkModel>();
            serviceCollection.AddTransient<IPerfMetricIdModel, PerfMetricIdModel>();
            serviceCollection.AddTransient<IPerfCounterModel, PerfCounterModel>();
            serviceCollection.AddTransient<IPerfQuerySpecModel, PerfQuerySpecModel>();
            serviceCollection.AddTransient<IPerfEntityMetricModel, PerfEntityMetricModel>();
            serviceCollection.AddTransient<IVsanPerfQuerySpecModel, VsanPerfQuerySpecModel>();
            serviceCollection.AddTransient<IVsanPerfEntityMetricModel, VsanPerfEntityMetricModel>();
            #endregion Models

            #region Translators
            // Translators are also transient and are created anew wherever a model or controller
            // resolves them.
            serviceCollection.AddTransient<IDatastoreTranslator, DatastoreTranslator>();
            serviceCollection.AddTransient<IHostSystemTranslator, HostSystemTranslator>();
            serviceCollection.AddTransient<IVirtualMachineTranslator, VirtualMachineTranslator>();
            serviceCollection.AddTransient<IScsiLunTranslator, ScsiLunTranslator>();
            serviceCollection.AddTransient<IPerfCounterInfoTranslator, PerfCounterInfoTranslator>();
            serviceCollection.AddTransient<IPerfEntityMetricTranslator, PerfEntityMetricTranslator>();
            #endregion Translators

            return serviceCollection;
        }
    }
}
