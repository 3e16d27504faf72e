/*
 * Gives the GenAI collection flow its own dependency-injection container and acts as the
 * asset-type controller for it. The constructor registers every GenAI view, view model, model and
 * helper as a singleton, builds the container with validation, and resolves the controller, which
 * is always a GenAIViewModel built from those singletons. Every IAssetTypeController member then
 * forwards unchanged to that resolved controller. When the view model raises ExitingGenAI the
 * container is disposed, which releases the disposable instances it built.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Modals.ProgressBar;
using SeltaRio.Controls.Modals.ProgressBar.Impl;
using SeltaRio.Controls.Pages.Collectors.GenAI;
using SeltaRio.GenAI;
using SeltaRio.GenAI.AddGpuServer;
using SeltaRio.GenAI.AddGpuServer.Impl;
using SeltaRio.GenAI.CollectionComplete;
using SeltaRio.GenAI.CollectionComplete.Impl;
using SeltaRio.GenAI.CollectorRun;
using SeltaRio.GenAI.CollectorRun.Impl;
using SeltaRio.GenAI.Config;
using SeltaRio.GenAI.Config.Impl;
using SeltaRio.GenAI.ProjectName;
using SeltaRio.GenAI.ProjectName.Impl;
using SeltaRio.GenAI.SaveSiokit;
using SeltaRio.GenAI.SaveSiokit.Impl;
using SeltaRio.GenAI.SavedSettings;
using SeltaRio.GenAI.SavedSettings.Impl;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.GenAI.ServerDiscovery.Impl;
using SeltaRio.GenAI.UploadOptions;
using SeltaRio.GenAI.UploadOptions.Impl;
using SeltaRio.SyvoVel.ErrorMessage;
using SeltaRio.SyvoVel.ErrorMessage.Impl;
using SeltaRio.SyvoVel.InfoMessage;
using SeltaRio.SyvoVel.InfoMessage.Impl;
using SeltaRio.SyvoVel.RetryErrorMessage;
using SeltaRio.SyvoVel.RetryErrorMessage.Impl;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.Shared.Impl;
using SeltaRio.SyvoVel.StopCollectorRun;
using SeltaRio.SyvoVel.StopCollectorRun.Impl;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Common.SshLoginCredentials.Impl;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using Microsoft.Extensions.DependencyInjection;
using System;
using SeltaRio.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.GenAI.Facades;
using GartaTro.GenAI.Facades.Impl;
using GartaTro.GenAI.Infrastructure.ExtensionMethods;
using GartaTro.GenAI.Models;
using GartaTro.GenAI.SavedSettings;
using GartaTro.GenAI.SavedSettings.Impl;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Controllers.Collectors
{
    [AssetType(CollectionType.GenAI, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None)]
    public sealed class GenAIViewModelWrapper : IAssetTypeController, IDisposable
    {
        /// <summary>
        /// Holds the controller resolved from the container; all forwarding goes through this
        /// field, not through ViewModel.
        /// </summary>
        private readonly IAssetTypeController _genAIAssetTypeController;
        /// <summary>
        /// Owns every singleton built for this wrapper, so it is kept for Dispose, which ends their
        /// lifetime.
        /// </summary>
        private readonly ServiceProvider _serviceProvider;
        public GenAIViewModelWrapper(ICollectorLayout collectorLayout)
        {
            var dependenciesCollection = GetGenAIDependencies(collectorLayout);
            // ValidateOnBuild makes the build fail here if a registered type needs a service that
            // is not registered, so the error appears before any screen is shown and the wrapper
            // is never constructed.
            _serviceProvider = dependenciesCollection.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
            _genAIAssetTypeController = _serviceProvider.GetService<IAssetTypeController>();
            // The direct cast throws InvalidCastException if the resolved controller is not a
            // GenAIViewModel, and a null result stays null, which the check below handles.
            ViewModel = (GenAIViewModel)_genAIAssetTypeController;

            if (ViewModel != null)
            {
                // Leaving GenAI disposes the container; the handler is attached only when a view
                // model was resolved.
                ViewModel.ExitingGenAI += (sender, args) =>
                {
                    Dispose();
                };
            }
        }

        /// <summary>
        /// Assigning a different value changes only this property: the forwarding members keep
        /// using _genAIAssetTypeController.
        /// </summary>
        public GenAIViewModel ViewModel { get; set; }

        public CollectionType AssetType
        {
            get
            {
                return _genAIAssetTypeController.AssetType;
            }
        }

        /// <summary>
        /// This and the members below pass each call unchanged to the resolved controller, so the
        /// behaviour lives in GenAIViewModel.
        /// </summary>
        public void BeginCollection()
        {
            _genAIAssetTypeController.BeginCollection();
        }

        public void GoToCollection(bool uploadNow)
        {
            _genAIAssetTypeController.GoToCollection(uploadNow);
        }

        public void StartConnection()
        {
            _genAIAssetTypeController.StartConnection();
        }

        /// <summary>
        /// fileName defaults to an empty string and is passed through as given.
        /// </summary>
        public void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            _genAIAssetTypeController.CollectionComplete(status, fileName);
        }

        public void CollectionStarted()
        {
            _genAIAssetTypeController.CollectionStarted();
        }

        public void ExcelReportComplete(string fileName)
        {
            _genAIAssetTypeController.ExcelReportComplete(fileName);
        }

        public void ExcelReportError(string error, bool fatal)
        {
            _genAIAssetTypeController.ExcelReportError(error, fatal);
        }

        public void OnApplicationExit()
        {
            _genAIAssetTypeController.OnApplicationExit();
        }

        /// <summary>
        /// Disposing the provider disposes the IDisposable services it constructed, including
        /// factory-built ones. This runs both on ExitingGenAI and when the owner disposes the
        /// wrapper.
        /// </summary>
        public void Dispose()
        {
            _serviceProvider?.Dispose();
        }

        /// <summary>
        /// Every registration is a singleton, so within one container each interface resolves to a
        /// single shared instance, and each wrapper gets its own set.
        /// </summary>
        private static IServiceCollection GetGenAIDependencies(ICollectorLayout collectorLayout)
        {
            var serviceCollection = new ServiceCollection();

            // ITrace and IMetaConfiguration come from factories that return the running collector
            // session's log and configuration, so GenAI shares them with the rest of the
            // application. The final controller registration resolves its views and models from
            // the same provider, so it receives the same singleton instances as any other
            // consumer. It also captures collectorLayout from the constructor argument.
            serviceCollection
                .AddSingleton<ITrace>((serviceProvider) => AppRunner.CollectorSession.Log)
                .AddSingleton<IMetaConfiguration>((serviceProvider) => AppRunner.CollectorSession.Config)
                .AddSingleton<IAppRunner, AppRunnerWrapper>()
                .AddSingleton<IFolderBrowserDialog, FolderBrowserDialogWrapper>()
                .AddSingleton<IBitmapImageFactory, BitmapImageFactory>()
                .AddSingleton<ISslVerificationService, SslVerificationService>()
                .AddSingleton<IStepProgressHandlerFactory, StepProgressHandlerFactory>()
                .AddSingleton<IGenAIConfigModel, GenAIConfigModel>()
                .AddSingleton<IGenAIUploadOptionsView, GenAIUploadOptionsControl>()
                .AddSingleton<IGenAIUploadOptionsViewModel, GenAIUploadOptionsViewModel>()
                .AddSingleton<IProjectNameView, ProjectNameControl>()
                .AddSingleton<IProjectNameViewModel, ProjectNameViewModel>()
                .AddSingleton<ISaveSiokitView, SaveSiokitControl>()
                .AddSingleton<ISaveSiokitViewModel, SaveSiokitViewModel>()
                .AddSingleton<IFileSystemFacade, FileSystemFacade>()
                .AddSingleton<ISavedSettingsModel, SavedSettingsModel>()
                .AddSingleton<ISavedSettingsController, SavedSettingsController>()
                .AddGenAIServerDiscoveryDependencies()
                .AddSingleton<ISavedSettingsView, SavedSettingsControl>()
                .AddSingleton<ISavedSettingsViewModel, SavedSettingsViewModel>()
                .AddSingleton<IServerDiscoveryView, ServerDiscoveryControl>()
                .AddSingleton<IServerDiscoveryModel, ServerDiscoveryModel>()
                .AddSingleton<ISshLoginCredentialsModalFactory, SshLoginCredentialsModalFactory>()
                .AddSingleton<IAddGpuServerModalFactory, AddGpuServerModalFactory>()
                .AddSingleton<IServerDiscoveryViewModel, ServerDiscoveryViewModel>()
                .AddSingleton<IStopCollectorRunViewFactory, StopCollectorRunViewFactory>()
                .AddSingleton<IGenAICollectorRunModel, GenAICollectorRunModel>()
                .AddSingleton<IGenAICollectorRunViewModel, GenAICollectorRunViewModel>()
                .AddSingleton<IGenAICollectorRunView, GenAICollectorRunControl>()
                .AddSingleton<ICollectionCompleteView, CollectionCompleteControl>()
                .AddSingleton<ICollectionCompleteViewModel, CollectionCompleteViewModel>()
                .AddSingleton<IMessageDialog, MessageDialog>()
                .AddSingleton<IErrorMessageFactory, ErrorMessageModalFactory>()
                .AddSingleton<IInfoModalFactory, InfoModalFactory>()
                .AddSingleton<IRetryErrorMessageFactory, RetryErrorMessageModalFactory>()
                .AddSingleton<IProgressBarModalFactory, ProgressBarModalFactory>()
                .AddSingleton<IAssetTypeController>(_ => new GenAIViewModel(new GenAIViewModelDependencies
                {
                    RootLayout = collectorLayout,
                    UploadOptionsView = _.GetService<IGenAIUploadOptionsView>(),
                    ProjectNameView = _.GetService<IProjectNameView>(),
                    SaveSiokitView = _.GetService<ISaveSiokitView>(),
                    SavedSettingsView = _.GetService<ISavedSettingsView>(),
                    ServerDiscoveryView = _.GetService<IServerDiscoveryView>(),
                    CollectorRunView = _.GetService<IGenAICollectorRunView>(),
                    CollectionCompleteView = _.GetService<ICollectionCompleteView>(),
                    GenAIConfigModel = _.GetService<IGenAIConfigModel>(),
                    AppRunner = _.GetService<IAppRunner>(),
                    Logger = _.GetService<ITrace>(),
                    FileSystemFacade = _.GetService<IFileSystemFacade>()
                }));

            // The collection is returned unbuilt; the constructor builds and validates it.
            return serviceCollection;
        }
    }
}
