/*
 * Runs the collector setup wizard as a set of panels that all sit in one root layout, with only
 * one shown at a time. The constructor enters a telemetry context and calls Initialize. Initialize
 * clears temporary data, wires each panel's Next, Back and Cancel events to navigation handlers,
 * adds every panel to the layout and opens the upload options panel. Routing reads UploadOption
 * from the shared config model at the moment a button is clicked, so one panel can lead to
 * different next steps. NavigateTo keeps the single _activePanel visible and records a telemetry
 * stage. ResetCollectorProcess removes the panels, clears data and raises ExitingSyvoVel.
 */
using DotNetPLog;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.CollectorRun;
using SeltaRio.SyvoVel.CollectorRunCompleted;
using SeltaRio.SyvoVel.InventoryReportSaved;
using SeltaRio.SyvoVel.ProjectName;
using SeltaRio.SyvoVel.SavedSettings;
using SeltaRio.SyvoVel.SaveSiokit;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.UploadOptions;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.SyvoVel.Controllers;
using System;
using System.Windows;
using CollectionType = SeltaRio.Utility.Enums.CollectionType;
using Threading = System.Threading;
using Tasks = System.Threading.Tasks;

namespace SeltaRio.SyvoVel
{
    /// <summary>
    /// Implements IAssetTypeController for the SyvoVelV2 type. Most of that interface's
    /// collection callbacks below throw NotImplementedException, so callers must not route
    /// collection through them.
    /// </summary>
    public sealed class SyvoVelViewModel : IAssetTypeController, IDisposable
    {
        #region Properties

        /// <summary>
        /// Also names the telemetry context entered in the constructor.
        /// </summary>
        public CollectionType AssetType => CollectionType.SyvoVelV2;

        #endregion

        #region Events

        /// <summary>
        /// Raised by ResetCollectorProcess and by OnApplicationExit. Dispose drops all subscribers.
        /// </summary>
        public event EventHandler ExitingSyvoVel;

        #endregion Events

        #region constructor

        /// <summary>
        /// collectorRunView is lazy, but Initialize reads its Value, so the run view is still
        /// created during construction.
        /// </summary>
        public SyvoVelViewModel(ITelemetryCollector telemetryCollector,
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
                        ISavedSettingsController settingsController,
                        ITrace logger)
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
            // Entered before Initialize, so the first stage recorded by NavigateTo falls inside
            // this context.
            _telemetryCollector.EnterContext(AssetType.ToString());

            _projectNameView = projectNameView;
            _savedSettingsView = savedSettingsView;
            _settingsController = settingsController;
            _logger = logger;

            // Blocks for up to 30 seconds, because Initialize waits on ClearTemporaryData.
            Initialize();
        }

        #endregion

        #region Private methods

        private void Initialize()
        {
            // Removes data left by an earlier run before any panel is shown.
            ClearTemporaryData();

            _uploadOptionsView.ViewModel.CancelClicked += (sender, args) => ResetCollectorProcess();
            _uploadOptionsView.ViewModel.NextClicked += UploadOptionsViewNextClicked;
            // AddPanel only puts the control into the layout. Which panel is visible is decided by
            // NavigateTo alone.
            AddPanel(_uploadOptionsView);

            // Wizard Flow

            _projectNameView.ViewModel.NextClicked += (sender, args) => NavigateTo(_saveSiokitView);
            // Back from project name always returns to upload options, because only UploadNow
            // reaches this panel.
            _projectNameView.ViewModel.BackClicked += (sender, args) => NavigateTo(_uploadOptionsView);
            _projectNameView.ViewModel.CancelClicked += (sender, args) => ResetCollectorProcess();
            AddPanel(_projectNameView);

            _serverDiscoveryView.ViewModel.NextClicked += ServerDiscoveryViewNextClicked;
            _serverDiscoveryView.ViewModel.BackClicked += ServerDiscoveryViewBackClicked;
            AddPanel(_serverDiscoveryView);


            // Goes to saved settings when the controller reports that some exist, and otherwise
            // goes straight to server discovery.
            _saveSiokitView.ViewModel.NextClicked += (sender, args) => TryNavigateToSavedSettingsView(_serverDiscoveryView);
            _saveSiokitView.ViewModel.BackClicked += SaveSiokitViewBackClicked;
            _saveSiokitView.ViewModel.CancelClicked += (sender, args) => ResetCollectorProcess();
            AddPanel(_saveSiokitView);



            // Saved settings always lead forward to server discovery, whatever the mode.
            _savedSettingsView.ViewModel.NextClicked += (sender, args) => NavigateTo(_serverDiscoveryView);
            _savedSettingsView.ViewModel.BackClicked += SavedSettingsViewBackClicked;
            AddPanel(_savedSettingsView);


            // Finishing the inventory report starts the wizard over. Cancel shuts down the whole
            // application.
            _inventoryReportSavedView.ViewModel.NextClicked += (sender, args) => ResetCollectorProcess();
            _inventoryReportSavedView.ViewModel.CancelClicked += ApplicationShutdownRequested;
            AddPanel(_inventoryReportSavedView);

            // end Wizard Flow

            _appRunner.ApplicationExitRequested += ApplicationExitRequested;


            // Reading Value here creates the lazy run view.
            _collectorRunView.Value.ViewModel.CancelClicked += (sender, args) => ResetCollectorProcess();
            _collectorRunView.Value.ViewModel.NextClicked += (sender, args) => NavigateTo(_collectorRunCompletedView);
            AddPanel(_collectorRunView.Value);

            // Same pattern as the inventory report panel: Next resets, Cancel exits the app.
            _collectorRunCompletedView.ViewModel.NextClicked += (sender, args) => ResetCollectorProcess();
            _collectorRunCompletedView.ViewModel.CancelClicked += ApplicationShutdownRequested;
            AddPanel(_collectorRunCompletedView);

            // Opens the first panel and records the first telemetry stage.
            NavigateTo(_uploadOptionsView);
        }

        /// <summary>
        /// The check runs without cancellation. The fallback depends on the caller: server
        /// discovery when moving forward, upload options or the save panel when moving back from
        /// server discovery.
        /// </summary>
        private async Tasks.Task TryNavigateToSavedSettingsView(IWizardPanelControl fallbackView)
        {
            bool showSavedView = false;
            try
            {
                showSavedView = await _settingsController.SavedSettingsExist(Threading.CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.Warn($"Saved settings check failed: {ex.Message}");
            }
            if (showSavedView)
                NavigateTo(_savedSettingsView);
            else
                NavigateTo(fallbackView);
        }

        /// <summary>
        /// Adds this controller to HandlingAllowedBy only while the run view is the active panel.
        /// On any other panel it adds nothing.
        /// </summary>
        private void ApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            if (_activePanel == _collectorRunView.Value)
                args.HandlingAllowedBy.Add(this);
        }

        /// <summary>
        /// Removes the listed panels from the layout, clears temporary data, resets the app runner
        /// with no output option, and only then raises ExitingSyvoVel.
        /// </summary>
        private void ResetCollectorProcess()
        {
            var panels = new IWizardPanelControl[]
            {
                _uploadOptionsView,
                _projectNameView,
                _savedSettingsView,
                _saveSiokitView,
                _serverDiscoveryView,
                _collectorRunView.Value,
                _inventoryReportSavedView,
                _collectorRunCompletedView
            };
            foreach (var panel in panels)
                RemovePanel(panel);

            ClearTemporaryData();
            _appRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);

            // Notifies that this asset type to reset indirectly
            ExitingSyvoVel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// OnApplicationExit raises ExitingSyvoVel and clears data before the application
        /// closes with APP_CLOSED.
        /// </summary>
        private void ApplicationShutdownRequested(object sender, EventArgs e)
        {
            OnApplicationExit();
            _appRunner.ShutdownApplication(ExitCodes.APP_CLOSED);
        }

        /// <summary>
        /// Forward routing from upload options. UploadNow goes to project name, CreatePackage to
        /// the save panel, and InventoryMode to saved settings or discovery. Any other value, such
        /// as None, throws.
        /// </summary>
        private void UploadOptionsViewNextClicked(object sender, EventArgs e)
        {
            var selectedAction = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (selectedAction)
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
                default:
                    throw new NotImplementedException($"SyvoVel run option '{selectedAction}' is not available.");

            }
        }

        /// <summary>
        /// The two checks cover different options, so at most one navigation happens. For any other
        /// option nothing happens and nothing throws, unlike the other handlers.
        /// </summary>
        private void ServerDiscoveryViewNextClicked(object sender, EventArgs e)
        {
            if (_syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.InventoryMode)
                NavigateTo(_inventoryReportSavedView);

            if (_syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.CreatePackage
                || _syvoVelConfigModel.Configuration.Value.UploadOption == CollectorRunOutputOptions.UploadNow)
            {
                // Disables the About and UploadSiokit tabs and hides the process header before the
                // run view is shown.
                _appRunner.UpdateTabsStatus(new System.Collections.Generic.List<MainMenuButtonTab>()
                {
                   MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit
                }, ButtonTabStatus.Disabled);
                _rootLayout.HideCollectorProcessHeader();
                NavigateTo(_collectorRunView.Value);
            }
        }

        /// <summary>
        /// Reverses the forward path: UploadNow came through project name, and CreatePackage came
        /// straight from upload options. In the shown routes InventoryMode never reaches this
        /// panel, so it falls into the throwing default.
        /// </summary>
        private void SaveSiokitViewBackClicked(object sender, EventArgs e)
        {
            var selectedAction = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (selectedAction)
            {
                case CollectorRunOutputOptions.UploadNow:
                    NavigateTo(_projectNameView);
                    break;
                case CollectorRunOutputOptions.CreatePackage:
                    NavigateTo(_uploadOptionsView);
                    break;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{selectedAction}' is not available.");
            }
        }

        /// <summary>
        /// Mirrors the forward path into saved settings: the save panel for the two run modes,
        /// upload options for inventory.
        /// </summary>
        private void SavedSettingsViewBackClicked(object sender, EventArgs e)
        {
            var selectedAction = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (selectedAction)
            {
                case CollectorRunOutputOptions.CreatePackage:
                case CollectorRunOutputOptions.UploadNow:
                    NavigateTo(_saveSiokitView);
                    break;
                case CollectorRunOutputOptions.InventoryMode:
                    NavigateTo(_uploadOptionsView);
                    break;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{selectedAction}' is not available.");
            }
        }

        /// <summary>
        /// Repeats the saved settings check so that Back skips that panel when no settings exist.
        /// Example: InventoryMode with none saved returns straight to upload options.
        /// </summary>
        private void ServerDiscoveryViewBackClicked(object sender, EventArgs e)
        {
            var selectedAction = _syvoVelConfigModel.Configuration.Value.UploadOption;
            switch (selectedAction)
            {
                case CollectorRunOutputOptions.InventoryMode:
                    TryNavigateToSavedSettingsView(_uploadOptionsView);
                    break;

                case CollectorRunOutputOptions.UploadNow:
                case CollectorRunOutputOptions.CreatePackage:
                    TryNavigateToSavedSettingsView(_saveSiokitView);
                    break;
                default:
                    throw new NotImplementedException($"SyvoVel run option '{selectedAction}' is not available.");
            }
        }

        /// <summary>
        /// The telemetry stage is named after the runtime type of the panel's control. The previous
        /// panel is null only before the first navigation. Collapsed frees its layout space, unlike
        /// Hidden.
        /// </summary>
        private void NavigateTo(IWizardPanelControl panel)
        {
            _telemetryCollector.EnterContextStage(panel.Control.GetType().Name);
            if (_activePanel != null)
                _activePanel.Control.Visibility = Visibility.Collapsed;
            _activePanel = panel;
            _activePanel.Control.Visibility = Visibility.Visible;
        }

        private void AddPanel(IWizardPanelControl panel) => _rootLayout.AddChild(panel.Control);
        private void RemovePanel(IWizardPanelControl panel) => _rootLayout.RemoveChild(panel.Control);

        /// <summary>
        /// Blocks the calling thread. The same 30-second token goes to the controller and to Wait.
        /// If the time runs out, Wait throws OperationCanceledException into Initialize,
        /// ResetCollectorProcess or OnApplicationExit, and a failure in the task surfaces as
        /// AggregateException.
        /// </summary>
        private void ClearTemporaryData()
        {
            var timeLimit = new TimeSpan(0, 0, 30); // Limit the deletion of temporary data and wait for no more than 30 seconds
            using (var timeLimitCancellationTokenSource = new Threading.CancellationTokenSource(timeLimit))
            {
                var cancellationToken = timeLimitCancellationTokenSource.Token;

                Tasks.Task.Run(async () => await _serverController.ClearTemporaryData(cancellationToken), cancellationToken).Wait(cancellationToken);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Listeners are told about the exit before temporary data is cleared.
        /// </summary>
        public void OnApplicationExit()
        {
            // Notifies for SyvoVel asset type to reset
            ExitingSyvoVel?.Invoke(this, EventArgs.Empty);

            ClearTemporaryData();
        }

        /// <summary>
        /// This and the other throwing callbacks below are unused by this wizard's flow. Calling
        /// them always throws.
        /// </summary>
        public void BeginCollection()
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        public void CollectionStarted()
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        /// <summary>
        /// Passes the status and file name on to the app runner and logs a warning, since this callback is not
        /// expected for this asset type.
        /// </summary>
        public void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            _appRunner.CollectionDone(status, fileName);
            _logger.Warn($"Call received to {nameof(CollectionComplete)}. SyvoVel does not use C++ TargetManager anymore");
        }

        public void GoToCollection(bool uploadNow)
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        public void StartConnection()
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        public void ExcelReportComplete(string fileName)
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        public void ExcelReportError(string error, bool fatal)
        {
            throw new NotImplementedException("SyvoVel does not use C++ TargetManager anymore");
        }

        /// <summary>
        /// Clears subscribers, detaches the named handlers and disposes the app runner it was
        /// given. Handlers attached as lambdas stay attached.
        /// </summary>
        public void Dispose()
        {
            ExitingSyvoVel = null;
            _uploadOptionsView.ViewModel.NextClicked -= UploadOptionsViewNextClicked;
            _serverDiscoveryView.ViewModel.NextClicked -= ServerDiscoveryViewNextClicked;
            _serverDiscoveryView.ViewModel.BackClicked -= ServerDiscoveryViewBackClicked;
            _inventoryReportSavedView.ViewModel.CancelClicked -= ApplicationShutdownRequested;
            _collectorRunCompletedView.ViewModel.CancelClicked -= ApplicationShutdownRequested;
            _appRunner.ApplicationExitRequested -= ApplicationExitRequested;
            _appRunner?.Dispose();
        }

        #endregion

        #region Private fields

        private readonly ICollectorLayout _rootLayout;
        private readonly IServerController _serverController;
        private readonly IUploadOptionsView _uploadOptionsView;
        private readonly Lazy<ICollectorRunView> _collectorRunView;
        private readonly IServerDiscoveryView _serverDiscoveryView;
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IInventoryReportSavedView _inventoryReportSavedView;
        private readonly ICollectorRunCompletedView _collectorRunCompletedView;
        private readonly ISaveSiokitView _saveSiokitView;
        private readonly ITelemetryCollector _telemetryCollector;
        private readonly IAppRunner _appRunner;
        /// <summary>
        /// The only mutable field. It stays null until the first NavigateTo and is read by
        /// ApplicationExitRequested to tell whether a run is on screen.
        /// </summary>
        private IWizardPanelControl _activePanel;

        #endregion

        #region Private fields

        private readonly IProjectNameView _projectNameView;
        private readonly ISavedSettingsView _savedSettingsView;
        private readonly ISavedSettingsController _settingsController;
        private readonly ITrace _logger;

        #endregion
    }
}
