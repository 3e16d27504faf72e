/*
 * Adapts the SyvoVel view model to the IAssetTypeController contract. Each wrapper builds its own
 * dependency-injection container, in which every SyvoVel view, view model, model and factory is a
 * singleton. Host objects such as the collector session, log, configuration and telemetry are
 * brought in from AppRunner through factory lambdas. The constructor resolves
 * IAssetTypeController, which the factory builds as a SyvoVelViewModel wired to the caller's
 * ICollectorLayout. The wrapper keeps it and forwards every interface member to it unchanged. The
 * container, and with it the resolved singletons, is disposed either through Dispose or when the
 * view model raises ExitingSyvoVel.
 */
using System;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.DiscoveryPhaseSteps;
using SeltaRio.Controls.Modals.ProgressBar;
using SeltaRio.Controls.Modals.ProgressBar.Impl;
using SeltaRio.Controls.Pages.Collectors.SyvoVel;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Controls.Windows;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRunCompleted;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRunCompleted.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ProjectName;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ProjectName.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SaveSiokit;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SaveSiokit.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SavedSettings;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SavedSettings.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.StopCollectorRun;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.StopCollectorRun.Impl;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.UploadOptions;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.UploadOptions.Impl;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using Microsoft.Extensions.DependencyInjection;

namespace SeltaRio.Controllers.Collectors
{
    /// <summary>
    /// Wrapper class used to initialize SyvoVel and all its dependencies using an independent Servicing Container
    /// </summary>
    [AssetType(CollectionType.SyvoVel, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None, false, "09-2023_48783_OP_CPP_MIGRATION_PH1")]
    public sealed class SyvoVelViewModelWrapper : IAssetTypeController, IDisposable
    {
        /// <summary>
        /// The resolved view model, held under its interface; every forwarding member below calls
        /// through this field rather than through ViewModel.
        /// </summary>
        private readonly IAssetTypeController _syvoVelAssetTypeController;
        /// <summary>
        /// Owns every singleton built for SyvoVel; disposing it releases them all, including
        /// the views registered here.
        /// </summary>
        private readonly ServiceProvider _serviceProvider;

        /// <summary>
        /// Builds a separate container for each wrapper, so each instance gets its own set of
        /// SyvoVel singletons.
        /// </summary>
        public SyvoVelViewModelWrapper(ICollectorLayout controller)
        {
            ////Set all dependencies
            var serviceCollection = GetSyvoVelDependencies(controller);

            //// Compose the service container
            _serviceProvider = serviceCollection.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });

            //// Create the instances of all required classes to initialize the OP controller
            _syvoVelAssetTypeController = _serviceProvider.GetService<IAssetTypeController>();

            // A direct cast, so a registration that does not produce an SyvoVelViewModel
            // throws here; only a null result is let through.
            ViewModel = (SyvoVelViewModel)_syvoVelAssetTypeController;
            
            if (ViewModel != null)
            {
                // Leaving SyvoVel disposes the container, so the forwarding members below
                // must not be called after this event fires.
                ViewModel.ExitingSyvoVel += (sender, args) => Dispose();
            }
        }

        

        /// <summary>
        /// Refers to the same object as _syvoVelAssetTypeController after construction. Assigning
        /// it later does not change where the forwarding members send their calls.
        /// </summary>
        public SyvoVelViewModel ViewModel { get; set; }

        /// <summary>
        /// Create the DI Container for SyvoVel
        /// </summary>
        private static IServiceCollection GetSyvoVelDependencies(ICollectorLayout collectorProcessController)
        {
            // A fresh collection on every call, so nothing registered here is shared between
            // wrappers.
            var serviceCollection = new ServiceCollection();

            // These lambdas run on first resolve, not at registration, so the current AppRunner
            // values are captured once per container. The casts to ICollectorSessionInformation
            // throw at that point if the session does not implement it.
            serviceCollection.AddSingleton<ICollectorSession>(serviceProvider => AppRunner.CollectorSession)
                .AddSingleton<ITrace>(serviceProvider => ((ICollectorSessionInformation)AppRunner.CollectorSession).Log)
                .AddSingleton<IMetaConfiguration>(serviceProvider => ((ICollectorSessionInformation)AppRunner.CollectorSession).Config)
                .AddSingleton<ITelemetryCollector>(serviceProvider => AppRunner.Telemetry)
                .AddSingleton<IMetaConfiguration>(serviceProvider => AppRunner.MetaConfiguration)
                .AddSingleton<IPlatformInfo>(serviceProvider => ((ICollectorSessionInformation)AppRunner.CollectorSession).ExecutionContext)
                .AddSingleton<IAppRunner, AppRunnerWrapper>()
                .AddSingleton<IMetaFile, MetaFileWrapper>()
                .AddSingleton<IBitmapImageFactory, BitmapImageFactory>()
                .AddSingleton<IUploadOptionsView, LivestreamOptionStepControl>()
                .AddSingleton<IUploadOptionsViewModel, UploadOptionsViewModel>()
                .AddSingleton<ISyvoVelConfigModel, SyvoVelConfigModel>()
                .AddSingleton<IProgressBarModalFactory, ProgressBarModalFactory>()
                .AddSingleton<IProjectNameView, _BoundProjectNameControl>()
                .AddSingleton<IProjectNameViewModel, ProjectNameViewModel>()
                .AddSingleton<IServerDiscoveryView, ServerDiscoveryControl>()
                .AddSingleton<IServerDiscoveryViewModel, ServerDiscoveryViewModel>()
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
                .AddSingleton<ICollectorRunView, SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun.MainWindow>()
                .AddSingleton<ICollectorRunViewModel, CollectorRunViewModel>()
                .AddSingleton<ICollectorRunModel, CollectorRunModel>()
                .AddSingleton<IStopCollectorRunViewFactory, StopCollectorRunViewFactory>()
                .AddSingleton<IRemoteServerConnectionModalFactory, RemoteServerConnectionModalFactory>()
                .AddSingleton<ILoginCredentialsModalFactory, LoginCredentialsModalFactory>()
                .AddSingleton<IAssetTypeController>(serviceProvider => new SyvoVelViewModel(
                    serviceProvider.GetService<GartaTro.Collector.Telemetry.ITelemetryCollector>(),
                    serviceProvider.GetService<IAppRunner>(),
                    collectorProcessController,
                    serviceProvider.GetService<GartaTro.SyvoVel.Controllers.IServerController>(),
                    serviceProvider.GetService<ISyvoVelConfigModel>(),
                    serviceProvider.GetService<ISaveSiokitView>(),
                    serviceProvider.GetService<IInventoryReportSavedView>(),
                    serviceProvider.GetService<IServerDiscoveryView>(),
                    serviceProvider.GetService<ICollectorRunCompletedView>(),
                    serviceProvider.GetService<IUploadOptionsView>(),
                                    new Lazy<ICollectorRunView>(() => serviceProvider.GetService<ICollectorRunView>()),
                    serviceProvider.GetService<IProjectNameView>(),
                    serviceProvider.GetService<ISavedSettingsView>(),
                    serviceProvider.GetService<GartaTro.SyvoVel.Controllers.ISettingsController>()))
                .AddServerControllerDependencies()
                .AddInventoryReportControllerDependencies()
                .AddPerformanceReportControllerDependencies()
                .AddPerformanceDataFrameControllerDependencies();

            // Returned unbuilt; the constructor builds and validates it.
            return serviceCollection;
        }

        /// <summary>
        /// Read from the resolved controller on every access, so it reflects whatever that
        /// controller reports.
        /// </summary>
        public CollectionType AssetType => _syvoVelAssetTypeController.AssetType;

        public void BeginCollection()
        {
            _syvoVelAssetTypeController.BeginCollection();
        }

        public void GoToCollection(bool uploadNow)
        {
            _syvoVelAssetTypeController.GoToCollection(uploadNow);
        }

        public void StartConnection()
        {
            _syvoVelAssetTypeController.StartConnection();
        }

        /// <summary>
        /// The file name is passed through unchanged, including its default when the caller leaves
        /// it out.
        /// </summary>
        public void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            _syvoVelAssetTypeController.CollectionComplete(status, fileName);
        }

        public void CollectionStarted()
        {
            _syvoVelAssetTypeController.CollectionStarted();
        }

        public void ExcelReportComplete(string fileName)
        {
            _syvoVelAssetTypeController.ExcelReportComplete(fileName);
        }

        public void ExcelReportError(string error, bool fatal)
        {
            // The fatal flag is forwarded as is; this wrapper takes no action of its own on an
            // error.
            _syvoVelAssetTypeController.ExcelReportError(error, fatal);
        }

        public void OnApplicationExit()
        {
            // Only forwards the call; it does not dispose the container, which is left to Dispose.
            _syvoVelAssetTypeController.OnApplicationExit();
        }

        public void Dispose()
        {
            // Disposing the provider releases the singletons it created; the forwarding members
            // above still point at the resolved view model afterwards.
            _serviceProvider?.Dispose();
        }
    }
}
