/*
 * Registers the SyvoVel controllers with every model, facade and translator they need, so that a
 * host builds its container from its own services (collector session, trace, meta configuration)
 * plus these. Shared pieces are registered with TryAdd, so each method may be called alone or with
 * the others in any order.
 */
using System.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.ExcelGeneration;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.Controllers.Impl;
using GartaTro.SyvoVel.Controllers.vCenter;
using GartaTro.SyvoVel.Controllers.vCenter.Impl;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Facades.Impl;
using GartaTro.SyvoVel.Infrastructure.Impl;
using GartaTro.SyvoVel.Models;
using GartaTro.SyvoVel.Models.Impl;
using GartaTro.SyvoVel.Translators;
using GartaTro.SyvoVel.Translators.Impl;
using GartaTro.vSphere.Client.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Libraries logging through Microsoft.Extensions.Logging write to the given trace, from
        /// minimumLogLevel up.
        /// </summary>
        public static IServiceCollection AddTraceLogging(this IServiceCollection serviceCollection, LogLevel minimumLogLevel, ITrace trace)
        {
            serviceCollection.AddLogging(loggingBuilder => loggingBuilder
                .SetMinimumLevel(minimumLogLevel)
                .AddProvider(new TraceLoggerProvider(trace)));

            return serviceCollection;
        }

        public static IServiceCollection AddCredentialControllerDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<IRemoteCredentialController, RemoteCredentialController>();

            return serviceCollection;
        }

        public static IServiceCollection AddInventoryReportControllerDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection
                .AddServerModelDependencies()
                .AddSiokitModelDependencies();
            serviceCollection.TryAddTransient<IExcelDocumentGenerator, ExcelDocumentGenerator>();
            serviceCollection.TryAddTransient<IExcelGenerationFacade, ExcelGenerationFacade>();
            serviceCollection.TryAddTransient<IGpuModel, GpuModel>();
            serviceCollection.TryAddTransient<IInventoryReportModel, InventoryReportModel>();
            serviceCollection.TryAddTransient<IInventoryReportController, InventoryReportController>();

            return serviceCollection;
        }

        public static IServiceCollection AddPerformanceDataFrameControllerDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddServerModelDependencies();
            serviceCollection.TryAddTransient<IPerformanceDataFrameModel, PerformanceDataFrameModel>();
            serviceCollection.TryAddTransient<IPerformanceDataFrameController, PerformanceDataFrameController>();
            serviceCollection.TryAddTransient<IGuestVMPerformanceDataFrameController, GuestVMPerformanceDataFrameController>();

            return serviceCollection;
        }

        /// <summary>
        /// debugMode (no SSL verification) makes the collector web service client accept any server
        /// certificate.
        /// </summary>
        public static IServiceCollection AddPerformanceReportControllerDependencies(this IServiceCollection serviceCollection, bool debugMode = false)
        {
            serviceCollection
                .AddServerModelDependencies()
                .AddSiokitModelDependencies();
            serviceCollection.TryAddTransient<ICryptoFactory, CryptoFactory>();
            serviceCollection.TryAddTransient<ISiokitFileModel, SiokitFileModel>();
            serviceCollection.TryAddTransient<IServerTypeTranslator, ServerTypeTranslator>();
            serviceCollection.TryAddTransient<IDPackDataTypeTranslator, ValdaFenDataTypeTranslator>();
            serviceCollection.TryAddTransient<IDPackPortTypeFactory>(serviceProvider => new DPackPortTypeFactory(
                serviceProvider.GetRequiredService<Collector.Next.Interfaces.IMetaConfiguration>(),
                serviceProvider.GetRequiredService<ICryptoFactory>(),
                debugMode));
            serviceCollection.TryAddTransient<ICollectorApiFacade, CollectorApiFacade>();
            serviceCollection.TryAddTransient<ICollectorApiModel, CollectorApiModel>();
            serviceCollection.TryAddTransient<IPerformanceReportModel, PerformanceReportModel>();
            serviceCollection.TryAddTransient<IPerformanceReportController, PerformanceReportController>();

            return serviceCollection;
        }

        public static IServiceCollection AddSavedSettingsControllerDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<IFileSystemFacade, FileSystemFacade>();
            serviceCollection.TryAddTransient<ISavedSettingsModel, SavedSettingsModel>();
            serviceCollection.TryAddTransient<ISavedSettingsController, SavedSettingsController>();
            serviceCollection.TryAddTransient<ISettingsController, SettingsController>();

            return serviceCollection;
        }

        /// <summary>
        /// Discovery over every protocol; the vCenter controllers come with the vSphere client, which
        /// accepts the vCenter's certificate as the user did on the certificate check before login.
        /// </summary>
        public static IServiceCollection AddServerControllerDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection
                .AddServerModelDependencies()
                .AddTargetModelFactoryDependencies();
            serviceCollection.TryAddTransient<IServerController, ServerController>();
            serviceCollection.TryAddTransient<IDatacenterController, DatacenterController>();
            serviceCollection.TryAddTransient<IServerContentController, ServerContentController>();

            return serviceCollection;
        }

        public static IServiceCollection AddTargetModelFactoryDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddServerModelDependencies();
            if (!serviceCollection.Any(serviceDescriptor => serviceDescriptor.ServiceType == typeof(vSphere.Client.Models.IVSphereModelFactory)))
            {
                serviceCollection.AddVSphereClientDependencies(true);
            }

            serviceCollection.TryAddTransient<ISshAdaptorFacade, SshAdaptorFacade>();
            serviceCollection.TryAddTransient<IVCenterModel, VCenterModel>();
            serviceCollection.TryAddTransient<WmiTargetModel>();
            serviceCollection.TryAddTransient<SshTargetModel>();
            serviceCollection.TryAddTransient<VCenterModel>();
            serviceCollection.TryAddTransient<ActiveDirectoryTargetModel>();
            serviceCollection.TryAddTransient<ITargetModelFactory, TargetModelFactory>();

            return serviceCollection;
        }

        /// <summary>
        /// The WMI server model and what it stands on, shared by every controller.
        /// </summary>
        private static IServiceCollection AddServerModelDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<IStepProgressHandlerFactory, StepProgressHandlerFactory>();
            serviceCollection.TryAddTransient<IFileSystemFacade, FileSystemFacade>();
            serviceCollection.TryAddTransient<IPersistenceModel, PersistenceModel>();
            serviceCollection.TryAddTransient<IWmiConnectorFactory, WmiConnectorFactory>();
            serviceCollection.TryAddTransient<INetworkInterfacePerformanceTranslator, NetworkInterfacePerformanceTranslator>();
            serviceCollection.TryAddTransient<IProcessorPerformanceTranslator, ProcessorPerformanceTranslator>();
            serviceCollection.TryAddTransient<IMemoryPerformanceTranslator, MemoryPerformanceTranslator>();
            serviceCollection.TryAddTransient<IDiskPerformanceTranslator, DiskPerformanceTranslator>();
            serviceCollection.TryAddTransient<IWmiFacade, WmiFacade>();
            serviceCollection.TryAddTransient<IWmiAdaptorFacade, WmiAdaptorFacade>();
            serviceCollection.TryAddTransient<IDiskModel, DiskModel>();
            serviceCollection.TryAddTransient<IServerModel, ServerModel>();

            return serviceCollection;
        }

        /// <summary>
        /// The inventory readers of the report writers.
        /// </summary>
        private static IServiceCollection AddSiokitModelDependencies(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<ICpuModel, CpuModel>();
            serviceCollection.TryAddTransient<IApplicationModel, ApplicationModel>();
            serviceCollection.TryAddTransient<IProcessModel, ProcessModel>();
            serviceCollection.TryAddTransient<INetworkAdapterModel, NetworkAdapterModel>();
            serviceCollection.TryAddTransient<ISiokitModel, SiokitModel>();

            return serviceCollection;
        }
    }
}
