/*
 * Drives the SyvoVel collector wizard. It adds every panel to the root layout, wires each panel's
 * Next, Back and Cancel events to navigation, and keeps one active panel visible at a time. The
 * upload option read from the config model at click time picks the route. Inventory mode goes from
 * upload options to saved settings (when targets exist) or server discovery, then to the inventory
 * report saved panel. Create package and upload now pass through the save package screen, with
 * upload now also visiting project name, and end in the collector run and its completed panel.
 * Cancel and finish actions remove all panels, clear temporary data and raise ExitingSyvoVel;
 * temporary data is also cleared synchronously at start and exit.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRunCompleted;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ProjectName;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SaveSiokit;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.SavedSettings;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.UploadOptions;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Telemetry;
using GartaTro.SyvoVel.Controllers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel
{
    /// <summary>
    /// Of the IAssetTypeController members, only AssetType, OnApplicationExit and Dispose do work
    /// here; the TargetManager callbacks all throw NotImplementedException.
    /// </summary>
    public sealed class SyvoVelViewModel : IAssetTypeController
    {
        private readonly ICollectorLayout _rootLayout;
        private readonly IServerController _serverController;
        private readonly IUploadOptionsView _uploadOptionsView;
        /// <summary>
        /// Declared Lazy, but Initialize reads Value, so the collector run view is created during
        /// construction.
        /// </summary>
        private readonly Lazy<ICollectorRunView> _collectorRunView;
        private readonly IServerDiscoveryView _serverDiscoveryView;
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IInventoryReportSavedView _inventoryReportSavedView;
        private readonly ICollectorRunCompletedView _collectorRunCompletedView;
        private readonly ISaveSiokitView _saveSiokitView;
        private readonly ITelemetryCollector _telemetryCollector;
        private readonly IAppRunner _appRunner;
        /// <summary>
        /// The panel currently shown; it is null only until the first NavigateTo, which runs at the
        /// end of Initialize.
        /// </summary>
        private IWizardPanelControl _activePanel;
        private readonly IProjectNameView _projectNameView;
        private readonly ISavedSettingsView _savedSettingsView;
        private readonly ISettingsController _settingsController;

        public CollectionType AssetType => CollectionType.SyvoVel;

        /// <summary>
        /// Raised by ResetCollectorProcess and OnApplicationExit; Dispose sets it to null, which
        /// drops every handler.
        /// </summary>
        public event EventHandler ExitingSyvoVel;

        public SyvoVelViewModel
        (
            ITelemetryCollector telemetryCollector,
            IAppRunner appRunner,
            ICollectorLayout rootLayout,
            IServerController serverController,
            ISyvoVelConfigModel syvoVelConfigModel,
            ISaveSiokitView saveSiokitView,
            IInventoryReportSavedView inventoryReportSavedView,
            IServerDiscoveryView serverDiscoveryView,
            ICollectorRunCompletedView collectorRunCompletedView,
            IUploadOptionsView uploadOptionsView,
            Lazy<ICollectorRunView> collectorRunView,
            IProjectNameView projectNameView,
            ISavedSettingsView savedSettingsView,
            ISettingsController settingsController
        )
        {
            _appRunner = appRunner;
            _rootLayout = rootLayout;
            _serverController = serverController;
            _uploadOptionsView = uploadOptionsView;
            _collectorRunView = collectorRunView;
            _serverDiscoveryView = serverDiscoveryView;
            _syvoVelConfigModel = syvoVelConfigModel;
            _saveSiokitView = saveSiokitView;
            _inventoryReportSavedView = inventoryReportSavedView;
            _collectorRunCompletedView = collectorRunCompletedView;
            _telemetryCollector = telemetryCollector;
            // The telemetry context is entered before Initialize, so every NavigateTo stage,
            // including the first, is recorded inside this asset type's context.
            _telemetryCollector.EnterContext(AssetType.ToString(), null);
            _projectNameView = projectNameView;
            _savedSettingsView = savedSettingsView;
            _settingsController = settingsController;

            // Runs last because it subscribes to every view model and clears data through
            // _serverController, so all fields must already be assigned.
            Initialize();
        }

        private void Initialize()
        {
            // Clears leftover server data before any panel is wired, blocking the constructor for
            // up to 30 seconds.
            ClearTemporaryData();

            _uploadOptionsView.ViewModel.CancelClicked += (_, _) => ResetCollectorProcess();
            _uploadOptionsView.ViewModel.NextClicked += UploadOptionsViewNextClicked;
            AddPanel(_uploadOptionsView);

            _projectNameView.ViewModel.NextClicked += (_, _) => NavigateTo(_saveSiokitView);
            _projectNameView.ViewModel.BackClicked += (_, _) => NavigateTo(_uploadOptionsView);
            _projectNameView.ViewModel.CancelClicked += (_, _) => ResetCollectorProcess();
            AddPanel(_projectNameView);

            _serverDiscoveryView.ViewModel.NextClicked += ServerDiscoveryViewNextClicked;
            _serverDiscoveryView.ViewModel.BackClicked += ServerDiscoveryViewBackClicked;
            AddPanel(_serverDiscoveryView);

            // After the save package screen, saved settings is shown only when targets exist;
            // otherwise the wizard goes straight to server discovery.
            _saveSiokitView.ViewModel.NextClicked += (_, _) => TryNavigateToSavedSettingsView(_serverDiscoveryView);
            _saveSiokitView.ViewModel.BackClicked += SaveSiokitViewBackClicked;
            _saveSiokitView.ViewModel.CancelClicked += (_, _) => ResetCollectorProcess();
            AddPanel(_saveSiokitView);

            _savedSettingsView.ViewModel.NextClicked += (_, _) => NavigateTo(_serverDiscoveryView);
            _savedSettingsView.ViewModel.BackClicked += SavedSettingsViewBackClicked;
            AddPanel(_savedSettingsView);

            _inventoryReportSavedView.ViewModel.NextClicked += (_, _) => ResetCollectorProcess();
            _inventoryReportSavedView.ViewModel.CancelClicked += ApplicationShutdownRequested;
            AddPanel(_inventoryReportSavedView);

            // Lets this view model add itself to exit handling while a run is showing.
            _appRunner.ApplicationExitRequested += ApplicationExitRequested;

            _collectorRunView.Value.ViewModel.CancelClicked += (_, _) => ResetCollectorProcess();
            _collectorRunView.Value.ViewModel.NextClicked += (_, _) => NavigateTo(_collectorRunCompletedView);
            AddPanel(_collectorRunView.Value);

            _collectorRunCompletedView.ViewModel.NextClicked += (_, _) => ResetCollectorProcess();
            _collectorRunCompletedView.ViewModel.CancelClicked += ApplicationShutdownRequested;
            AddPanel(_collectorRunCompletedView);

            // Only this first NavigateTo has no previous panel to collapse, so the other panels
            // keep whatever visibility they had when they were added.
            NavigateTo(_uploadOptionsView);
        }

        /// <summary>
        /// Shows saved settings when the settings controller has targets, else the given fallback.
        /// Forward moves pass server discovery as the fallback, and the backward move from server
        /// discovery passes the save package panel.
        /// </summary>
        private void TryNavigateToSavedSettingsView(IWizardPanelControl fallbackView)
        {
            if (_settingsController.HasTargets())
            {
                NavigateTo(_savedSettingsView);
                return;
            }

            NavigateTo(fallbackView);
        }

        /// <summary>
        /// Adds this view model to HandlingAllowedBy only while the collector run panel is the
        /// active panel; on any other panel the args are left untouched.
        /// </summary>
        private void ApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            if (ReferenceEquals(_activePanel, _collectorRunView.Value))
            {
                args.HandlingAllowedBy.Add(this);
            }
        }

        /// <summary>
        /// Takes the panels out of the layout, clears temporary data, resets the runner with no
        /// output option, then notifies listeners. Every wizard panel is in this list.
        /// </summary>
        private void ResetCollectorProcess()
        {
            var panels = new IWizardPanelControl[]
            {
                _uploadOptionsView,
                _projectNameView,
                _saveSiokitView,
                _savedSettingsView,
                _serverDiscoveryView,
                _collectorRunView.Value,
                _inventoryReportSavedView,
                _collectorRunCompletedView
            };

            foreach (var panel in panels)
            {
                // Each panel's control leaves the root layout, so none of this wizard's controls
                // remain in it afterwards.
                RemovePanel(panel);
            }

            ClearTemporaryData();
            _appRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            // Listeners are notified last, after panels are removed, data is cleared and the
            // runner is reset.
            ExitingSyvoVel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles Cancel on both final panels: OnApplicationExit clears data and raises
        /// ExitingSyvoVel before the runner is asked to shut down with APP_CLOSED.
        /// </summary>
        private void ApplicationShutdownRequested(object sender, EventArgs e)
        {
            OnApplicationExit();
            _appRunner.ShutdownApplication(ExitCodes.APP_CLOSED, null);
        }

        /// <summary>
        /// Routes forward from the first panel by the current upload option; None or any unlisted
        /// value throws NotImplementedException.
        /// </summary>
        private void UploadOptionsViewNextClicked(object sender, EventArgs e)
        {
            var runOption = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (runOption)
            {
                case CollectorRunOutputOptions.InventoryMode:
                    TryNavigateToSavedSettingsView(_serverDiscoveryView);
                    break;
                case CollectorRunOutputOptions.CreatePackage:
                    NavigateTo(_saveSiokitView);
                    break;
                case CollectorRunOutputOptions.UploadNow:
                    NavigateTo(_projectNameView);
                    break;
                case CollectorRunOutputOptions.None:
                default:
                    throw new NotImplementedException($"SyvoVel run option '{runOption}' is not available.");
            }
        }

        /// <summary>
        /// Has no default branch, unlike the other handlers: with None or an unlisted option,
        /// clicking Next does nothing. The two checks cannot both match, so at most one navigation
        /// happens.
        /// </summary>
        private void ServerDiscoveryViewNextClicked(object sender, EventArgs e)
        {
            if (_syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.InventoryMode)
            {
                NavigateTo(_inventoryReportSavedView);
            }

            if (_syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.CreatePackage
             || _syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.UploadNow)
            {
                // The header is hidden before the run panel appears, and nothing in this class
                // shows it again.
                _rootLayout.HideCollectorProcessHeader();
                NavigateTo(_collectorRunView.Value);
            }
        }

        /// <summary>
        /// Returns to where the save package panel was entered from: project name for upload now,
        /// upload options for create package. Any other option throws.
        /// </summary>
        private void SaveSiokitViewBackClicked(object sender, EventArgs e)
        {
            var runOption = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (runOption)
            {
                case CollectorRunOutputOptions.UploadNow:
                    NavigateTo(_projectNameView);
                    return;
                case CollectorRunOutputOptions.CreatePackage:
                    NavigateTo(_uploadOptionsView);
                    return;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{runOption}' is not available.");
            }
        }

        /// <summary>
        /// Mirrors how saved settings was entered: the package routes came from the save package
        /// panel, and inventory mode came from upload options.
        /// </summary>
        private void SavedSettingsViewBackClicked(object sender, EventArgs e)
        {
            var runOption = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (runOption)
            {
                case CollectorRunOutputOptions.UploadNow:
                case CollectorRunOutputOptions.CreatePackage:
                    NavigateTo(_saveSiokitView);
                    return;
                case CollectorRunOutputOptions.InventoryMode:
                    NavigateTo(_uploadOptionsView);
                    return;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{runOption}' is not available.");
            }
        }

        /// <summary>
        /// For the package routes, the target check runs again, so Back goes to saved settings when
        /// targets exist and to the save package panel when they do not.
        /// </summary>
        private void ServerDiscoveryViewBackClicked(object sender, EventArgs e)
        {
            var runOption = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (runOption)
            {
                case CollectorRunOutputOptions.UploadNow:
                case CollectorRunOutputOptions.CreatePackage:
                    TryNavigateToSavedSettingsView(_saveSiokitView);
                    return;
                case CollectorRunOutputOptions.InventoryMode:
                    NavigateTo(_uploadOptionsView);
                    return;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{runOption}' is not available.");
            }
        }

        /// <summary>
        /// Records the panel's control type name as a telemetry stage, collapses the previous panel
        /// and shows the new one. Navigating to the panel that is already active collapses it and
        /// then shows it again, so it ends up visible.
        /// </summary>
        private void NavigateTo(IWizardPanelControl panel)
        {
            _telemetryCollector.EnterContextStage(panel.Control.GetType().Name);

            if (_activePanel != null)
            {
                _activePanel.Control.Visibility = System.Windows.Visibility.Collapsed;
            }

            _activePanel = panel;
            _activePanel.Control.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Adds the panel's control to the root layout without changing its visibility; RemovePanel
        /// is the reverse and is used only during reset.
        /// </summary>
        private void AddPanel(IWizardPanelControl panel) => _rootLayout.AddChild(panel.Control);

        private void RemovePanel(IWizardPanelControl panel) => _rootLayout.RemoveChild(panel.Control);

        /// <summary>
        /// Blocks the calling thread until clearing finishes or 30 seconds pass; when time runs
        /// out, Wait throws OperationCanceledException out of the caller.
        /// </summary>
        private void ClearTemporaryData()
        {
            using var cancellationSource = new CancellationTokenSource(new TimeSpan(0, 0, 30));
            var cancellationToken = cancellationSource.Token;

            // The await runs inside Task.Run, so its continuation does not need the calling
            // thread, which Wait keeps blocked. The using disposes the source only after Wait
            // returns or throws.
            Task.Run(async () => await _serverController.ClearTemporaryData(cancellationToken), cancellationToken).Wait(cancellationToken);
        }

        /// <summary>
        /// Called directly on shutdown and also from ApplicationShutdownRequested, so listeners may
        /// receive ExitingSyvoVel more than once.
        /// </summary>
        public void OnApplicationExit()
        {
            ClearTemporaryData();
            ExitingSyvoVel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// These TargetManager callbacks all throw, so no caller may invoke them on this asset
        /// type.
        /// </summary>
        public void BeginCollection() => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void CollectionStarted() => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void CollectionComplete(ProgressStatus status, string fileName = "") => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void GoToCollection(bool uploadNow) => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void StartConnection() => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void ExcelReportComplete(string fileName) => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        public void ExcelReportError(string error, bool fatal) => throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");

        /// <summary>
        /// Clears ExitingSyvoVel, detaches the handlers that were subscribed as named methods, then
        /// disposes the app runner.
        /// </summary>
        public void Dispose()
        {
            ExitingSyvoVel = null;

            _uploadOptionsView.ViewModel.NextClicked -= UploadOptionsViewNextClicked;
            _serverDiscoveryView.ViewModel.NextClicked -= ServerDiscoveryViewNextClicked;
            _serverDiscoveryView.ViewModel.BackClicked -= ServerDiscoveryViewBackClicked;
            _saveSiokitView.ViewModel.BackClicked -= SaveSiokitViewBackClicked;
            _savedSettingsView.ViewModel.BackClicked -= SavedSettingsViewBackClicked;
            _inventoryReportSavedView.ViewModel.CancelClicked -= ApplicationShutdownRequested;
            _collectorRunCompletedView.ViewModel.CancelClicked -= ApplicationShutdownRequested;
            _appRunner.ApplicationExitRequested -= ApplicationExitRequested;
            _appRunner?.Dispose();
        }
    }
}
