/*
 * Builds a dedicated dependency-injection container for the server and cloud collector and exposes
 * the controller resolved from it to the host application. The constructor fills a
 * ServiceCollection through GetSyvoVelDependencies, builds it with validation, resolves
 * IAssetTypeController, and keeps the result both as the forwarding target and, cast, as
 * ViewModel. The shared application objects (session, log, configuration, telemetry, platform
 * info) reach the container as existing instances taken from AppRunner. Views, view models, models
 * and modal factories are registered as singletons that the container creates itself. The
 * container lives as long as this wrapper and is disposed when the view model raises
 * ExitingSyvoVel or when Dispose is called.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Common.SshLoginCredentials.Impl;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.DiscoveryPhaseSteps;
using SeltaRio.Controls.Modals.ProgressBar;
using SeltaRio.Controls.Modals.ProgressBar.Impl;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Controls.Pages.Collectors.SyvoVel;
using SeltaRio.Controls.Windows;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Helper;
using SeltaRio.SyvoVel;
using SeltaRio.SyvoVel.ADConnectionsProgress;
using SeltaRio.SyvoVel.ADConnectionsProgress.Impl;
using SeltaRio.SyvoVel.ADScanConfiguration;
using SeltaRio.SyvoVel.ADScanConfiguration.Impl;
using SeltaRio.SyvoVel.ADSearchResults;
using SeltaRio.SyvoVel.ADSearchResults.Impl;
using SeltaRio.SyvoVel.CollectorRun;
using SeltaRio.SyvoVel.CollectorRun.Impl;
using SeltaRio.SyvoVel.CollectorRunCompleted;
using SeltaRio.SyvoVel.CollectorRunCompleted.Impl;
using SeltaRio.SyvoVel.ErrorMessage;
using SeltaRio.SyvoVel.ErrorMessage.Impl;
using SeltaRio.SyvoVel.ImportServerList;
using SeltaRio.SyvoVel.ImportServerList.Impl;
using SeltaRio.SyvoVel.InfoMessage;
using SeltaRio.SyvoVel.InfoMessage.Impl;
using SeltaRio.SyvoVel.InventoryReportSaved;
using SeltaRio.SyvoVel.InventoryReportSaved.Impl;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.LoginCredentials.Impl;
using SeltaRio.SyvoVel.PleaseWait;
using SeltaRio.SyvoVel.PleaseWait.Impl;
using SeltaRio.SyvoVel.ProjectName;
using SeltaRio.SyvoVel.ProjectName.Impl;
using SeltaRio.SyvoVel.RemoteServerConnection;
using SeltaRio.SyvoVel.RemoteServerConnection.Impl;
using SeltaRio.SyvoVel.RetryErrorMessage;
using SeltaRio.SyvoVel.RetryErrorMessage.Impl;
using SeltaRio.SyvoVel.SaveSiokit;
using SeltaRio.SyvoVel.SaveSiokit.Impl;
using SeltaRio.SyvoVel.SavedSettings;
using SeltaRio.SyvoVel.SavedSettings.Impl;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.ServerDiscovery.Impl;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.Shared.Impl;
using SeltaRio.SyvoVel.StopCollectorRun;
using SeltaRio.SyvoVel.StopCollectorRun.Impl;
using SeltaRio.SyvoVel.UploadOptions;
using SeltaRio.SyvoVel.UploadOptions.Impl;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Http;
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;

namespace SeltaRio.Controllers.Collectors
{
    /// <summary>
    /// Wraps the container-built SyvoVelViewModel so the host can treat it as an ordinary
    /// IAssetTypeController, and owns the ServiceProvider that created it.
    /// </summary>
    [AssetType(CollectionType.SyvoVelV2, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None)]
    public sealed class SyvoVelViewModelWrapper
        : IAssetTypeController, IDisposable
    {
        /// <summary>
        /// Resolved once in the constructor; every interface member below forwards to it, so it is
        /// the same object that is exposed as ViewModel.
        /// </summary>
        private readonly IAssetTypeController _syvoVelAssetTypeController;
        /// <summary>
        /// Owner of every singleton registered below; disposing it ends the lifetime of the objects
        /// it created.
        /// </summary>
        private readonly ServiceProvider _serviceProvider;
        
        /// <summary>
        /// Building the container, resolving the controller and hooking the exit event all happen
        /// here, so the wrapper is fully set up, or has thrown, by the time construction returns.
        /// </summary>
        public SyvoVelViewModelWrapper(ICollectorLayout controller)
        {
            // Log entries written here carry the wrapper's class name as their context.
            var trace = new ContextLogger(AppRunner.Trace, nameof(SyvoVelViewModelWrapper));
            
            // Times the whole setup, from registration through resolving the controller, for the
            // completion log line.
            var stopwatch = Stopwatch.StartNew();
            
            trace.Info("SyvoVel initialization starting");
            
            var serviceCollection = GetSyvoVelDependencies(controller);
            // ValidateOnBuild makes BuildServiceProvider check that registered services and their
            // constructor dependencies can be resolved, so a wiring mistake throws here rather
            // than when a screen is first opened.
            _serviceProvider = serviceCollection.BuildServiceProvider(
                new ServiceProviderOptions
                {
                    ValidateOnBuild = true,
                });

            // GetService returns null when nothing is registered; here the factory registration
            // below constructs a new SyvoVelViewModel on first request.
            _syvoVelAssetTypeController = _serviceProvider.GetService<IAssetTypeController>();
            
            // An explicit cast passes null through but throws for any other implementation, so
            // ViewModel is either null or the very object behind the forwarding members.
            ViewModel = (SyvoVelViewModel)_syvoVelAssetTypeController;

            // When the view model signals that the collector is being exited, the wrapper disposes
            // itself, releasing the container and its singletons without waiting for the host to
            // call Dispose.
            if (ViewModel != null)
                ViewModel.ExitingSyvoVel += (sender, args) => this.Dispose();
            
            stopwatch.Stop();
            
            trace.Info($$"""SyvoVel initialization completed in {{stopwatch.ElapsedMilliseconds}}ms""");
        }

        // ReSharper disable once AutoPropertyCanBeMadeGetOnly.Global
        public SyvoVelViewModel ViewModel { get; set; }

        /// <summary>
        /// The IAssetTypeController members carry no logic of their own; each one forwards to the
        /// resolved controller with its arguments unchanged.
        /// </summary>
        public CollectionType AssetType => _syvoVelAssetTypeController.AssetType;

        public void BeginCollection() => _syvoVelAssetTypeController.BeginCollection();

        public void GoToCollection(bool uploadNow) =>
            _syvoVelAssetTypeController.GoToCollection(uploadNow);

        public void StartConnection() => _syvoVelAssetTypeController.StartConnection();

        public void CollectionComplete(ProgressStatus status, string fileName = "") =>
            _syvoVelAssetTypeController.CollectionComplete(status, fileName);

        public void CollectionStarted() => _syvoVelAssetTypeController.CollectionStarted();

        public void ExcelReportComplete(string fileName) =>
            _syvoVelAssetTypeController.ExcelReportComplete(fileName);

        public void ExcelReportError(string error, bool fatal) =>
            _syvoVelAssetTypeController.ExcelReportError(error, fatal);

        public void OnApplicationExit() => _syvoVelAssetTypeController.OnApplicationExit();

        /// <summary>
        /// Disposing the provider also disposes the disposable services it has created.
        /// </summary>
        public void Dispose()
        {
            _serviceProvider?.Dispose();
        }

        /// <summary>
        /// Only registers services; nothing is constructed until the caller builds the provider and
        /// asks for IAssetTypeController. The layout argument is captured by the controller factory
        /// rather than registered as a service.
        /// </summary>
        private static IServiceCollection GetSyvoVelDependencies(ICollectorLayout collectorProcessController)
        {
            var serviceCollection = new ServiceCollection();

            // Read from the command-line options and passed only to the performance report
            // registrations below.
            var debugMode = CommandLineArgsHelper.Options.HasFlag(CommandLineOptions.SyvoVelNoSslVerification);
            // The logger handed to AddTraceLogging uses its own context name, so its entries are
            // labelled apart from the wrapper's own log lines.
            var trace = new ContextLogger(AppRunner.Trace, "GartaTro.VSphere.Client");
            
            // The first five registrations use factories that read AppRunner on first request, so
            // the container hands out the application's existing session, log, configuration,
            // telemetry and platform objects rather than new ones. Everything else is a singleton
            // type mapping, so each view, view model and modal factory exists once per wrapper and
            // is shared by all consumers.
            serviceCollection
            .AddSingleton<ICollectorSession>(serviceProvider => AppRunner.CollectorSession)
            .AddSingleton<ITrace>(serviceProvider =>
                AppRunner.CollectorSession.Log)
            .AddSingleton<IMetaConfiguration>(serviceProvider =>
                AppRunner.CollectorSession.Config)
            .AddSingleton<ITelemetryCollector>(serviceProvider =>
                AppRunner.Telemetry)
            .AddSingleton<IPlatformInfo>(serviceProvider =>
                AppRunner.CollectorSession.ExecutionContext)
            .AddSingleton<IAppRunner, AppRunnerWrapper>()
            .AddSingleton<IMetaFile, MetaFileWrapper>()
            .AddSingleton<IBitmapImageFactory, BitmapImageFactory>()
            .AddSingleton<IMouse, MouseWrapper>()
            .AddSingleton<ISslVerificationService, SslVerificationService>()
            .AddSingleton<IUploadOptionsView, LivestreamOptionStepControl>()
            .AddSingleton<IUploadOptionsViewModel, UploadOptionsViewModel>()
            .AddSingleton<ISyvoVelConfigModel, SyvoVelConfigModel>()
            .AddSingleton<IProgressBarModalFactory, ProgressBarModalFactory>()
            .AddSingleton<IProjectNameView, _BoundProjectNameControl>()
            .AddSingleton<IProjectNameViewModel, ProjectNameViewModel>()
            .AddSingleton<IServerDiscoveryView, ServerDiscoveryControl>()
            .AddSingleton<IServerDiscoveryViewModel, ServerDiscoveryViewModel>()
            .AddSingleton<IHypervisorDiscoveryViewModelFactory, HypervisorDiscoveryViewModelFactory>()
            .AddSingleton<IServerDiscoveryModel, ServerDiscoveryModel>()
            .AddSingleton<ISaveFileDialog, SaveFileDialogWrapper>()
            .AddSingleton<IInventoryReportSavedView, _SuccessControl>()
            .AddSingleton<IInventoryReportSavedViewModel, InventoryReportSavedViewModel>()
            .AddSingleton<IInventoryReportSavedModel, InventoryReportSavedModel>()
            .AddSingleton<ICollectorRunCompletedView, SuccessWindow>()
            .AddSingleton<ICollectorRunCompletedViewModel, CollectorRunCompletedViewModel>()
            .AddSingleton<ISaveSiokitView, _SaveSioKitControl>()
            .AddSingleton<ISaveSiokitViewModel, SaveSiokitViewModel>()
            .AddSingleton<IFolderBrowserDialog, FolderBrowserDialogWrapper>()
            .AddSingleton<ISavedSettingsView, SavedConfigOptionStepControl>()
            .AddSingleton<ISavedSettingsViewModel, SavedSettingsViewModel>()
            .AddSingleton<ICollectorRunView, SeltaRio.SyvoVel.CollectorRun.MainWindow>()
            .AddSingleton<ICollectorRunViewModel, CollectorRunViewModel>()
            .AddSingleton<ICollectorRunModel, CollectorRunModel>()
            .AddSingleton<IStopCollectorRunViewFactory, StopCollectorRunViewFactory>()
            .AddSingleton<IPleaseWaitModalFactory, PleaseWaitModalFactory>()
            .AddSingleton<IRemoteServerConnectionModalFactory, RemoteServerConnectionModalFactory>()
            .AddSingleton<ILoginCredentialsModalFactory, LoginCredentialsModalFactory>()
            .AddSingleton<ISshLoginCredentialsModalFactory, SshLoginCredentialsModalFactory>()
            .AddSingleton<IImportServerListModel, ImportServerListModel>()
            .AddSingleton<IImportServerListModalFactory, ImportServerListModalFactory>()
            .AddSingleton<IADSearchResultsModalFactory, ADSearchResultsModalFactory>()
            .AddSingleton<IADScanConfigurationModalFactory, ADScanConfigurationModalFactory>()
            .AddSingleton<IADConnectionsProgressModalFactory, ADConnectionsProgressModalFactory>()
            .AddSingleton<IErrorMessageFactory, ErrorMessageModalFactory>()
            .AddSingleton<IInfoModalFactory, InfoModalFactory>()
            .AddSingleton<IRetryErrorMessageFactory, RetryErrorMessageModalFactory>()
            .AddSingleton<IMessageDialog, MessageDialog>()
            .AddSingleton<IVSphereInfrastructureSelectionModalFactory, VSphereInfrastructureSelectionModalFactory>()
            .AddSingleton<IAssetTypeController>(serviceProvider =>
            {
                // Captured for the Lazy below, so the collector run window is resolved from this
                // container only when the view model first reads the Lazy's Value, not when the
                // controller is built.
                var thisServiceProvider = serviceProvider;

                // Built by hand because collectorProcessController comes from the wrapper's
                // constructor argument, not from the container. GetService returns null for any
                // type the container lacks, such as one not added by the extension calls that
                // follow.
                return new SyvoVelViewModel(
                    serviceProvider.GetService<ITelemetryCollector>(),
                    serviceProvider.GetService<IAppRunner>(),
                    collectorProcessController,
                    serviceProvider.GetService<IServerController>(),
                    serviceProvider.GetService<ISyvoVelConfigModel>(),
                    serviceProvider.GetService<ISaveSiokitView>(),
                    serviceProvider.GetService<IInventoryReportSavedView>(), 
                    serviceProvider.GetService<IServerDiscoveryView>(),
                    serviceProvider.GetService<ICollectorRunCompletedView>(),
                    serviceProvider.GetService<IUploadOptionsView>(),
                    new Lazy<ICollectorRunView>(() => thisServiceProvider.GetService<ICollectorRunView>()),
                    serviceProvider.GetService<IProjectNameView>(),
                    serviceProvider.GetService<ISavedSettingsView>(),
                    serviceProvider.GetService<ISavedSettingsController>(),
                    serviceProvider.GetService<ITrace>());
            })
            .AddTraceLogging(GetLogLevel(AppRunner.Trace.MinLogLevel), trace)
            .AddCredentialControllerDependencies()
            .AddInventoryReportControllerDependencies()
            .AddPerformanceDataFrameControllerDependencies()
            .AddPerformanceReportControllerDependencies(debugMode)
            .AddSavedSettingsControllerDependencies()
            .AddServerControllerDependencies()
            .AddTargetModelFactoryDependencies();
            
            // Returned unbuilt; the constructor builds it with validation.
            return serviceCollection;
        }
        
        // Helper method to convert your trace level to Microsoft.Extensions.Logging.LogLevel
        private static Microsoft.Extensions.Logging.LogLevel GetLogLevel(GartaTro.Collector.Common.Interfaces.LogLevel logLevel)
        {
            // Map your LogLevel enum to Microsoft.Extensions.Logging.LogLevel
            return logLevel switch
            {
                GartaTro.Collector.Common.Interfaces.LogLevel.Debug => Microsoft.Extensions.Logging.LogLevel.Debug,   // Map your Debug level
                GartaTro.Collector.Common.Interfaces.LogLevel.Info => Microsoft.Extensions.Logging.LogLevel.Information, // Map your Info level
                GartaTro.Collector.Common.Interfaces.LogLevel.Warning => Microsoft.Extensions.Logging.LogLevel.Warning,
                GartaTro.Collector.Common.Interfaces.LogLevel.Error => Microsoft.Extensions.Logging.LogLevel.Error,   // Map your Error level
                _ => Microsoft.Extensions.Logging.LogLevel.Information // Default fallback
            };
        }
    }
}
