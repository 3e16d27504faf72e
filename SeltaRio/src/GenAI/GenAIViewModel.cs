/*
 * Runs a multi-screen wizard for a collection run inside the shared collector layout. Each
 * screen's view model raises Next, Back or Cancel events, and the handlers here choose the next
 * screen, in places by the chosen upload option or by whether a saved config file sits beside the
 * executable. NavigateTo collapses the current panel and shows the new one. Panels are added to
 * the layout once and tracked in _panels, so they can all be removed together when the run is
 * cancelled or restarted; after that, ExitingGenAI tells the host to leave the wizard. Most of the
 * interface's collector lifecycle methods throw NotImplementedException here.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.GenAI.CollectionComplete;
using SeltaRio.GenAI.CollectorRun;
using SeltaRio.GenAI.ProjectName;
using SeltaRio.GenAI.SaveSiokit;
using SeltaRio.GenAI.SavedSettings;
using SeltaRio.GenAI.UploadOptions;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.Facades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SeltaRio.GenAI
{
    /// <summary>
    /// Orchestrates the GenAI collector wizard flow.
    /// </summary>
    public sealed class GenAIViewModel : IAssetTypeController, IDisposable
    {
        /// <summary>
        /// Looked up in the application's base directory; whether this file exists decides if the
        /// saved settings screen is part of the route.
        /// </summary>
        private const string ConfigFileName = "GartaTro_GenAI_Configuration.json";

        private readonly ICollectorLayout _rootLayout;
        private readonly IAppRunner _appRunner;
        private readonly IGenAIUploadOptionsView _uploadOptionsView;
        private readonly IProjectNameView _projectNameView;
        private readonly ISaveSiokitView _saveSiokitView;
        private readonly ISavedSettingsView _savedSettingsView;
        private readonly SeltaRio.GenAI.ServerDiscovery.IServerDiscoveryView _serverDiscoveryView;
        private readonly IGenAICollectorRunView _collectorRunView;
        private readonly ICollectionCompleteView _collectionCompleteView;
        /// <summary>
        /// Used in this class only to check whether the config file exists.
        /// </summary>
        private readonly IFileSystemFacade _fileSystemFacade;
        private readonly SeltaRio.GenAI.Config.IGenAIConfigModel _genAIConfigModel;
        private readonly ITrace _logger;

        /// <summary>
        /// Holds the panels currently added to the root layout; AddPanel and RemovePanel keep it in
        /// step with the layout's children, so no panel is added twice.
        /// </summary>
        private readonly List<Controls.Base.IWizardPanelControl> _panels;

        /// <summary>
        /// The currently displayed wizard panel.
        /// </summary>
        private Controls.Base.IWizardPanelControl _activePanel;

        /// <summary>
        /// Tracks which panel the Save Siokit screen should return to when Back is clicked.
        /// Must be the same instance as what currently holds layout Visibility.Visible.
        /// </summary>
        private Controls.Base.IWizardPanelControl _saveSiokitBackTarget;

        /// <summary>
        /// Copies every dependency and then wires events and shows the first screen. Initialize
        /// reads each view's ViewModel, so every view must be set before construction.
        /// </summary>
        public GenAIViewModel(GenAIViewModelDependencies dependencies)
        {
            _rootLayout = dependencies.RootLayout;
            _uploadOptionsView = dependencies.UploadOptionsView;
            _projectNameView = dependencies.ProjectNameView;
            _saveSiokitView = dependencies.SaveSiokitView;
            _savedSettingsView = dependencies.SavedSettingsView;
            _serverDiscoveryView = dependencies.ServerDiscoveryView;
            _collectorRunView = dependencies.CollectorRunView;
            _collectionCompleteView = dependencies.CollectionCompleteView;
            _fileSystemFacade = dependencies.FileSystemFacade;
            _genAIConfigModel = dependencies.GenAIConfigModel;
            _appRunner = dependencies.AppRunner;
            _logger = dependencies.Logger;

            // Starts empty; Initialize fills it through AddPanel.
            _panels = new List<Controls.Base.IWizardPanelControl>();

            Initialize();
        }

        /// <summary>
        /// Raised when the GenAI process should exit or reset to normal collector screens.
        /// </summary>
        public event EventHandler ExitingGenAI;

        public CollectionType AssetType => CollectionType.GenAI;

        /// <summary>
        /// Wires up panel events and shows the first wizard screen.
        /// </summary>
        private void Initialize()
        {
            _uploadOptionsView.ViewModel.CancelClicked += UploadOptionsViewCancelClicked;
            _uploadOptionsView.ViewModel.NextClicked += UploadOptionsViewNextClicked;

            // The saved settings and server discovery screens have no cancel handler, so only
            // their Back and Next events are wired below.
            _projectNameView.ViewModel.CancelClicked += ProjectNameViewCancelClicked;
            _projectNameView.ViewModel.BackClicked += ProjectNameViewBackClicked;
            _projectNameView.ViewModel.NextClicked += ProjectNameViewNextClicked;

            _saveSiokitView.ViewModel.CancelClicked += SaveSiokitViewCancelClicked;
            _saveSiokitView.ViewModel.BackClicked += SaveSiokitViewBackClicked;
            _saveSiokitView.ViewModel.NextClicked += SaveSiokitViewNextClicked;

            _savedSettingsView.ViewModel.BackClicked += SavedSettingsViewBackClicked;
            _savedSettingsView.ViewModel.NextClicked += SavedSettingsViewNextClicked;

            _serverDiscoveryView.ViewModel.BackClicked += ServerDiscoveryViewBackClicked;
            _serverDiscoveryView.ViewModel.NextClicked += ServerDiscoveryViewNextClicked;

            _collectorRunView.ViewModel.CancelClicked += CollectorRunViewCancelClicked;
            _collectorRunView.ViewModel.NextClicked += CollectorRunViewNextClicked;

            _collectionCompleteView.ViewModel.CancelClicked += CollectionCompleteViewCancelClicked;
            _collectionCompleteView.ViewModel.NextClicked += CollectionCompleteViewNextClicked;

            // NavigateTo collapses only the previously active panel, so each control must start
            // collapsed for the upload options screen to be the only one shown.
            AddPanel(_uploadOptionsView);
            AddPanel(_projectNameView);
            AddPanel(_saveSiokitView);
            AddPanel(_savedSettingsView);
            AddPanel(_serverDiscoveryView);
            AddPanel(_collectorRunView);
            AddPanel(_collectionCompleteView);
            NavigateTo(_uploadOptionsView);
        }

        /// <summary>
        /// Handles cancel from the upload options screen.
        /// </summary>
        private void UploadOptionsViewCancelClicked(object sender, EventArgs args)
        {
            _logger.Info("GenAI cancel action received. Resetting collector process.");
            ResetCollectorProcess();
        }

        /// <summary>
        /// Moves forward based on the selected upload option.
        /// </summary>
        private void UploadOptionsViewNextClicked(object sender, EventArgs args)
        {
            // The pattern match guards against a view model of another type; in that case the
            // handler logs and the wizard stays on this screen.
            if (!(_uploadOptionsView.ViewModel is IGenAIUploadOptionsViewModel vm))
            {
                _logger.Warn("Upload options view model is not of the expected type.");
                return;
            }
            // A null RunOption is treated as None, which logs an error and leaves the wizard where
            // it is.
            var runOption = vm.RunOption?.Value ?? CollectorRunOutputOptions.None;
            switch (runOption)
            {
                case CollectorRunOutputOptions.UploadNow:
                    _logger.Debug("Navigation: Upload Options -> Project Name");
                    NavigateTo(_projectNameView);
                    break;
                case CollectorRunOutputOptions.CreatePackage:
                    _logger.Debug("Navigation: Upload Options -> SIOKIT File Name");
                    // The package path skips the project name screen, so Back on the save screen
                    // is set to return to upload options.
                    _saveSiokitBackTarget = _uploadOptionsView;
                    NavigateTo(_saveSiokitView);
                    break;
                case CollectorRunOutputOptions.None:
                    _logger.Error("Upload option is not set; cannot navigate forward.");
                    break;
                default:
                    _logger.Error($"Invalid upload option selected: {runOption}");
                    break;
            }
        }

        /// <summary>
        /// Handles cancel from the collection information screen.
        /// </summary>
        private void ProjectNameViewCancelClicked(object sender, EventArgs args)
        {
            _logger.Info("GenAI cancel action received on Project Name. Resetting collector process.");
            ResetCollectorProcess();
        }

        /// <summary>
        /// Returns to the upload options screen.
        /// </summary>
        private void ProjectNameViewBackClicked(object sender, EventArgs args)
        {
            _logger.Debug("Navigation: Project Name -> Upload Options");
            NavigateTo(_uploadOptionsView);
        }

        /// <summary>
        /// Moves forward to the save Siokit file name screen.
        /// </summary>
        private void ProjectNameViewNextClicked(object sender, EventArgs args)
        {
            _logger.Debug("Navigation: Project Name -> SIOKIT File Name");
            // On the upload-now path, Back on the save screen must return to the project name
            // screen rather than to upload options.
            _saveSiokitBackTarget = _projectNameView;
            NavigateTo(_saveSiokitView);
        }

        /// <summary>
        /// Handles cancel from the save Siokit screen.
        /// </summary>
        private void SaveSiokitViewCancelClicked(object sender, EventArgs args)
        {
            ResetCollectorProcess();
        }

        /// <summary>
        /// Returns to the previously selected collection path (upload now or package).
        /// </summary>
        private void SaveSiokitViewBackClicked(object sender, EventArgs args)
        {
            // Falls back to upload options when no target was recorded. The target is then
            // cleared, so a later Back from the save screen goes to upload options unless a
            // forward step sets it again.
            var backTarget = _saveSiokitBackTarget ?? _uploadOptionsView;
            _saveSiokitBackTarget = null;
            var target = backTarget;
            _logger.Debug($"Navigation: SIOKIT File Name -> {target.GetType().Name}");
            NavigateTo(target);
        }

        /// <summary>
        /// Moves forward to the saved settings screen.
        /// </summary>
        private void SaveSiokitViewNextClicked(object sender, EventArgs args)
        {
            // Uploading settings saved when previously run.
            string configFilePath = GetConfigFilePath();
            // The config file decides the route: when it exists the saved settings screen comes
            // next, otherwise server discovery.
            if (_fileSystemFacade.FileExists(configFilePath))
            {
                _logger.Debug("Navigation: SIOKIT File Name -> Saved Settings");
                NavigateTo(_savedSettingsView);
                return;
            }
            _logger.Debug("Navigation: SIOKIT File Name -> Server Discovery (no saved config)");
            NavigateTo(_serverDiscoveryView);
        }

        /// <summary>
        /// Returns to the save Siokit screen.
        /// </summary>
        private void SavedSettingsViewBackClicked(object sender, EventArgs args)
        {
            _logger.Debug("Navigation: Saved Settings -> SIOKIT File Name");
            NavigateTo(_saveSiokitView);
        }

        /// <summary>
        /// Moves forward from saved settings to server discovery.
        /// </summary>
        private void SavedSettingsViewNextClicked(object sender, EventArgs args)
        {
            _logger.Debug("Navigation: Saved Settings -> Server Discovery");
            NavigateTo(_serverDiscoveryView);
        }

        /// <summary>
        /// Moves back from server discovery to saved settings (if config exists)
        /// or to the save Siokit screen.
        /// </summary>
        private void ServerDiscoveryViewBackClicked(object sender, EventArgs args)
        {
            string configFilePath = GetConfigFilePath();
            // Mirrors the forward route from the save screen, so Back lands on whichever screen
            // came before server discovery.
            if (_fileSystemFacade.FileExists(configFilePath))
            {
                _logger.Debug("Navigation: Server Discovery -> Saved Settings");
                NavigateTo(_savedSettingsView);
                return;
            }
            _logger.Debug("Navigation: Server Discovery -> SIOKIT File Name");
            NavigateTo(_saveSiokitView);
        }



  /// <summary>
  /// Moves forward from server discovery to the collector run screen.
  /// </summary>
  private void ServerDiscoveryViewNextClicked(object sender, EventArgs args)
  {
   // Server discovery's Next is the only step in this class that hides the collector process
   // header.
   _logger.Debug("Navigation: Server Discovery -> Collector Run");
   _rootLayout.HideCollectorProcessHeader();  // Hide header on collector run screen
   NavigateTo(_collectorRunView);

  }

  /// <summary>
  /// Handles cancel from the collector run screen.
  /// </summary>
  private void CollectorRunViewCancelClicked(object sender, EventArgs args)
  {
   _logger.Info("GenAI cancel action received on Collector Run. Resetting collector process.");
   ResetCollectorProcess();
  }

  /// <summary>
  /// Called when the collector run completes successfully.
  /// AppRunner.OnExitingCollector already handles the CollectionDone(Complete) call,
  /// so this only needs to navigate to the completion screen.
  /// </summary>
  private void CollectorRunViewNextClicked(object sender, EventArgs args)
  {
   _logger.Info("GenAI collection completed successfully. Navigating to Collection Complete screen.");

   // Show collection complete screen
   // NOTE: CollectionDone(Complete) is already called by AppRunner.OnExitingCollector
   // which triggers this event - no need to call it again here.
   AddPanel(_collectionCompleteView);
    NavigateTo(_collectionCompleteView);
  }

  /// <summary>
  /// Handles the Quit/Shutdown button click on the collection complete screen.
  /// Exits the application.
  /// </summary>
  private void CollectionCompleteViewCancelClicked(object sender, EventArgs args)
  {
   _logger.Info("Quit button clicked on Collection Complete screen. Exiting application.");

   // Use the normal application exit flow
   OnApplicationExit();
   // Shutdown follows OnApplicationExit, so ExitingGenAI handlers run synchronously before the app
   // runner is asked to close with APP_CLOSED.
   _appRunner.ShutdownApplication(ExitCodes.APP_CLOSED);
  }

  /// <summary>
  /// Handles the Run Another Collection button click on the collection complete screen.
  /// Clears the form and returns to the start of the wizard.
  /// </summary>
  private void CollectionCompleteViewNextClicked(object sender, EventArgs args)
  {
   _logger.Info("Run Another Collection button clicked. Resetting collector process.");
   ResetCollectorProcess();
  }

  /// <summary>
  /// Shows the given panel and hides others.
  /// </summary>
  private void NavigateTo(Controls.Base.IWizardPanelControl panel)
  {
   // Only the previously active panel is collapsed, and the first call has none; navigating to the
   // panel already shown collapses it and makes it visible again.
   if (_activePanel != null)
   {
    _activePanel.Control.Visibility = Visibility.Collapsed;
   }
   _activePanel = panel;
   _activePanel.Control.Visibility = Visibility.Visible;
  }

  /// <summary>
  /// Registers a panel as a child of the GenAI view model's panel layout.
  /// </summary>
  /// <param name="panel"></param>
  private void AddPanel(Controls.Base.IWizardPanelControl panel)
  {
   // Makes adding idempotent: a second call with the same panel neither adds the control to the
   // layout again nor duplicates the list entry.
   if (_panels.Contains(panel))
   {
    return;
   }
   _rootLayout.AddChild(panel.Control);
   _panels.Add(panel);
  }

  /// <summary>
  /// Removes a panel from the root layout when GenAI is exiting.
  /// </summary>
  private void RemovePanel(Controls.Base.IWizardPanelControl panel)
  {
   // A panel that is not tracked is ignored, so a second removal of the same panel does nothing.
   if (!_panels.Contains(panel))
   {
    return;
   }
   _logger.Info("Removing GenAI wizard panel from collector layout.");
   _rootLayout.RemoveChild(panel.Control);
   _panels.Remove(panel);
  }

 /// <summary>
 /// Returns the path to the GenAI configuration file.
 /// </summary>
 private static string GetConfigFilePath()
 {
  // BaseDirectory is the application's folder, so the config is looked up beside the executable
  // and not in the working directory.
  return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
 }

 /// <summary>
 /// Removes GenAI panels and asks the app to reset; HideGenAI then exits GenAI mode.
 /// </summary>
 private void ResetCollectorProcess()
 {
  _logger.Info("Resetting GenAI collector process and clearing active panels.");
  // Remove all panels so the next GenAI session starts clean
  foreach (var panel in _panels.ToArray())
  {
   // Loops over a copy made by ToArray because RemovePanel removes from _panels, and changing a
   // List while enumerating it throws.
   RemovePanel(panel);
  }

  // Reset the app runner to return to the normal collector home screen
  _appRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);

  _logger.Info("GenAI collector process reset completed.");

  // Signal GenAI exit logic in ValdafenMainWindow
  ExitingGenAI?.Invoke(this, EventArgs.Empty);
 }

        #region These are NOT used by GenAI
        /// BeginCollection(): Its purpose is to initialize and set up the target infrastructure,
        /// including applying configurations or preparing components for data collection.
        /// 
        /// CollectionStarted(): Indicates that the data collection process has officially begun.
        /// This typically occurs after the target has been instantiated and initiated,
        /// and is producing data through its operations.
        /// 
        /// CollectionComplete(ProgressStatus status, string fileName = ""): Marks the conclusion of the data collection process.
        /// It accepts a ProgressStatus enum to indicate the outcome (e.g., should be Complete, Canceled, or Error)
        /// and an optional file name parameter to specify where collected data should be saved.
        /// 
        /// GoToCollection(bool uploadNow): Navigates to the collection interface based on the specified execution mode.
        /// If uploadNow is true, the package will be uploaded after collection; otherwise, it will save the package locally.
        /// 
        /// StartConnection(): Starts the connection process for the target, typically occurring after configuration is set.
        /// This method prepares the target for data collection by establishing necessary connections.
        /// 
        /// ExcelReportComplete(string fileName): Indicates the successful completion of an Excel report generation, providing the file path for the generated report.
        /// 
        /// ExcelReportError(string error, bool fatal): Notifies about an error during Excel report generation, with an optional parameter to denote whether the error is fatal.
        /// 
        /// OnApplicationExit(): Invoked when the application is exiting, allowing for cleanup, resource release, or finalization tasks before termination.
        /// 
        /// These methods collectively enforce a standardized approach for asset-type controllers to manage data collection processes, handle progress reporting, and manage file outputs across the application.

        // GenAI does not use C++ TargetManager lifecycle methods.
        public void BeginCollection()
        {
            // Throws on every call, so the host must not drive this controller through these
            // lifecycle methods.
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void CollectionStarted()
        {
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            // Unlike the other lifecycle methods, this one does not throw: it reports completion
            // to the app runner with the given status and file name, then logs a warning.
            _appRunner.CollectionDone(status, fileName);
            _logger.Warn("Call received to CollectionComplete. GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void GoToCollection(bool uploadNow)
        {
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void StartConnection()
        {
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void ExcelReportComplete(string fileName)
        {
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }

        public void ExcelReportError(string error, bool fatal)
        {
            throw new NotImplementedException(
                "GenAI does not use C++ TargetManager lifecycle methods.");
        }
        #endregion These are NOT used by GenAI

        /// <summary>
        /// Called when the app is exiting to GenAI out from here.
        /// </summary>
        public void OnApplicationExit()
        {
            // Raises ExitingGenAI without removing any panels; the quit handler also calls it just
            // before shutdown.
            ExitingGenAI?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases event subscriptions held by the helper.
        /// </summary>
        public void Dispose()
        {
            // How Valdafen Collects based Controllers perform cleanup on HideCollector
            ExitingGenAI = null; // Clear event subscriptions
            // Each view is null-checked before its handlers are removed, so the view models no
            // longer hold references to this instance's methods.
            if (_uploadOptionsView?.ViewModel != null)
            {
                _uploadOptionsView.ViewModel.CancelClicked -= UploadOptionsViewCancelClicked;
                _uploadOptionsView.ViewModel.NextClicked -= UploadOptionsViewNextClicked;
            }
            if (_projectNameView?.ViewModel != null)
            {
                _projectNameView.ViewModel.CancelClicked -= ProjectNameViewCancelClicked;
                _projectNameView.ViewModel.BackClicked -= ProjectNameViewBackClicked;
                _projectNameView.ViewModel.NextClicked -= ProjectNameViewNextClicked;
            }
            if (_saveSiokitView?.ViewModel != null)
            {
                _saveSiokitView.ViewModel.CancelClicked -= SaveSiokitViewCancelClicked;
                _saveSiokitView.ViewModel.BackClicked -= SaveSiokitViewBackClicked;
                _saveSiokitView.ViewModel.NextClicked -= SaveSiokitViewNextClicked;
            }
            if (_savedSettingsView?.ViewModel != null)
            {
                _savedSettingsView.ViewModel.BackClicked -= SavedSettingsViewBackClicked;
                _savedSettingsView.ViewModel.NextClicked -= SavedSettingsViewNextClicked;
            }
            if (_serverDiscoveryView?.ViewModel != null)
            {
                _serverDiscoveryView.ViewModel.BackClicked -= ServerDiscoveryViewBackClicked;
                _serverDiscoveryView.ViewModel.NextClicked -= ServerDiscoveryViewNextClicked;
            }
            if (_collectorRunView?.ViewModel != null)
            {
                _collectorRunView.ViewModel.CancelClicked -= CollectorRunViewCancelClicked;
                _collectorRunView.ViewModel.NextClicked -= CollectorRunViewNextClicked;
            }
            if (_collectionCompleteView?.ViewModel != null)
            {
                _collectionCompleteView.ViewModel.CancelClicked -= CollectionCompleteViewCancelClicked;
                _collectionCompleteView.ViewModel.NextClicked -= CollectionCompleteViewNextClicked;
            }

            // This controller disposes the app runner it received in its dependencies, so that
            // instance is finished once the controller is disposed.
            _appRunner?.Dispose();
        }
    }
}
