/*
 * Drives the SyvoVel collection wizard: it creates the step panels, links them into a chain,
 * starts the capture and reacts to start and completion notifications. Which steps exist depends
 * on the collector mode, on whether a saved configuration was detected and on the new-discovery-UX
 * flag, and the links are built under the same conditions. The project-name and save-kit steps
 * write into a shared state manager. BeginCollection reads the names from it and passes them to
 * the capture target and the SQL service. SQL workload collection runs alongside the capture, and
 * the full success screen appears only once both have finished.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Collectors.SyvoVel;
using SeltaRio.Controllers.Windows;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Properties;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using ProjectNameController = SeltaRio.Controllers.Collectors.Common.ProjectNameController;
using SuccessController = SeltaRio.Controllers.Windows.Collectors.SuccessController;
namespace SeltaRio.Controllers.Collectors
{
    [AssetType(CollectionType.SyvoVel, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class SyvoVelController : AssetTypeBase
    {
        // Steps
        private SavedConfigOptionStepController _savedConfigOptionStepController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private SelectServersStepController _selectServersStepController;
        /// <summary>
        /// Used instead of _selectServersStepController when the new discovery UX is enabled; only
        /// one of the two is created, and the other stays null.
        /// </summary>
        private ServerDiscoveryController _selectServersStepControllerV2;
        private CollectorRunController _collectorRunController;
        /// <summary>
        /// Follows a full run, while _successControllerInventory is the inventory-mode finish
        /// reached from server selection.
        /// </summary>
        private SuccessWindowController _successController;
        private SuccessController _successControllerInventory;
        private ProjectNameController _projectNameController;
        private SaveSIOKitController _projectSaveSIOKitController;

        private readonly SyvoVelSqlIntegrationService _sqlIntegrationService;
        /// <summary>
        /// Shared with the project-name and save-kit steps; BeginCollection reads the ProjectName,
        /// FileName and FilePath keys from it.
        /// </summary>
        private IStateManager _stateManager = new StateManager();
        /// <summary>
        /// Set in InitializeStepControllers and read by every later method to choose between the
        /// two server-selection controllers.
        /// </summary>
        private bool _isFeatureOpNewUx;

        public override CollectionType AssetType
        {
            get
            {
                return CollectionType.SyvoVel;
            }
        }

        public SyvoVelController(CollectorProcessController controller)
            : base(controller)
        {
            // Built once per controller. The same instance later receives the file and project
            // names and runs the SQL collection.
            _sqlIntegrationService = new SyvoVelSqlIntegrationService(new ContextLogger(AppRunner.Trace, nameof(SyvoVelSqlIntegrationService)), new WmiInstanceManager(new ContextLogger(AppRunner.Trace, nameof(WmiInstanceManager)), new WmiInstanceDiscoverer()));
            _sqlIntegrationService.RegisterCallback();
        }

        /// <summary>
        /// Set to Complete when the capture finishes before the SQL collections do; the SQL
        /// completion callback checks it to finish the run at that point.
        /// </summary>
        private ProgressStatus _progressStatus;
        private readonly object _completionLock = new object();

        private void InitializeProjectNameController()
        {
            _projectNameController = new ProjectNameController(_stateManager);
            // Defaults the project name to this machine's host name.
            _projectNameController.ViewModel.ProjectName = Dns.GetHostName();
            _projectNameController.ViewModel.DescriptionText = Strings.GetString(Strings.StringIndex.SAVED_SETTINGS_PROJECT_NAME_TEXT);
            AddPanel(_projectNameController.Panel);
        }

        private void InitializeSaveSIOKitController()
        {
            // Seeded before the save-kit controller is built, with Backup as the upload option and
            // the project name bound to the file name.
            _stateManager.Add<CollectorRunOutputOptions>("UploadOption", CollectorRunOutputOptions.Backup);
            _stateManager.Add<bool>("BindProjectNameToFileName", true);
            _projectSaveSIOKitController = new SaveSIOKitController(_stateManager);
            _projectSaveSIOKitController.ViewModel.FileName = Dns.GetHostName();
            _projectSaveSIOKitController.ViewModel.DescriptionText = Strings.GetString(Strings.StringIndex.SAVED_FOLDER_TOOLTIP_LBL);
            _projectSaveSIOKitController.ViewModel.NextButtonText = Strings.GetString(Strings.StringIndex.NEXT_STR);
            AddPanel(_projectSaveSIOKitController.Panel);
        }

        protected override void InitializeStepControllers()
        {
            // Read once here; all later branching uses the stored value, so step creation and
            // chaining stay consistent.
            _isFeatureOpNewUx = AppRunner.IsNewOpUXDiscoveryEnabled();

            if (_isFeatureOpNewUx)
            {
                _selectServersStepControllerV2 = new ServerDiscoveryController();
                _targetManager.ServerDiscoveryCallback = _selectServersStepControllerV2;
                AddPanel(_selectServersStepControllerV2.Panel);
            }
            else
            {
                _selectServersStepController = new SelectServersStepController(false);
                _targetManager.ServerDiscoveryCallback = _selectServersStepController;
                AddPanel(_selectServersStepController.Panel);
            }

            // In Automatic mode the option, project-name and save-kit steps are never created, so
            // their fields stay null. StepChainOfResponsibility checks the same condition before
            // linking them.
            if (AppRunner.Settings.CollectorMode != Utility.Classes.CollectorMode.Automatic)
            {
                // saved config step is only present if config has been detected
                if (AppRunner.Settings.SavedConfigDetected)
                {
                    _savedConfigOptionStepController = new SavedConfigOptionStepController();
                    AddPanel(_savedConfigOptionStepController.Panel);
                }
                InitializeProjectNameController();
                InitializeSaveSIOKitController();
                // The cast gives the conditional expression a common type, because the two
                // server-selection controllers are different classes. The saved-config step passed
                // here is null when no saved configuration was detected.
                _livestreamOptionStepController = new OpLivestreamOptionStepController(_isFeatureOpNewUx ? (LinkedListBaseController)_selectServersStepControllerV2 : _selectServersStepController, _projectNameController, _projectSaveSIOKitController, _savedConfigOptionStepController);
                AddPanel(_livestreamOptionStepController.Panel);
            }

            _collectorRunController = new CollectorRunController();
            AddPanel(_collectorRunController.Panel);

            _successController = new SuccessWindowController();
            AddPanel(_successController.Panel);

            _successControllerInventory = new Controllers.Windows.Collectors.SuccessController();
            AddPanel(_successControllerInventory.Panel);
        }

        /// <summary>
        /// Without a saved configuration the order is livestream option, project name, save kit,
        /// server selection. With one, the saved-config step sits between save kit and server
        /// selection. Server selection gets two links, the run screen and the inventory success
        /// screen, and the run screen links to the full success screen in every mode.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            if (AppRunner.Settings.CollectorMode != Utility.Classes.CollectorMode.Automatic)
            {
                // saved config is given special consideration
                if (AppRunner.Settings.SavedConfigDetected)
                {
                    _livestreamOptionStepController.SetChainLinks(_projectNameController);
                    _projectNameController.SetChainLinks(_projectSaveSIOKitController);
                    _projectSaveSIOKitController.SetChainLinks(_savedConfigOptionStepController);
                    if (_isFeatureOpNewUx)
                    {
                        _savedConfigOptionStepController.SetChainLinks(_selectServersStepControllerV2);
                    }
                    else
                    {
                        _savedConfigOptionStepController.SetChainLinks(_selectServersStepController);
                    }
                }
                else
                {
                    _livestreamOptionStepController.SetChainLinks(_projectNameController);
                    _projectNameController.SetChainLinks(_projectSaveSIOKitController);
                    if (_isFeatureOpNewUx)
                    {
                        _projectSaveSIOKitController.SetChainLinks(_selectServersStepControllerV2);
                    }
                    else
                    {
                        _projectSaveSIOKitController.SetChainLinks(_selectServersStepController);
                    }
                }

                if (_isFeatureOpNewUx)
                {
                    _selectServersStepControllerV2.SetChainLinks(_collectorRunController, _successControllerInventory);
                }
                else
                {
                    _selectServersStepController.SetChainLinks(_collectorRunController, _successControllerInventory);
                }

                _livestreamOptionStepController.SetStepActive(false);
            }
            else
            {
                _collectorRunController.SetStepActive(false);
            }
            _collectorRunController.SetChainLinks(_successController);
        }

        /// <summary>
        /// Does nothing in PreConfig mode. Otherwise it clears and saves IgnoredPreviousConfig,
        /// disables the About and UploadSiokit tabs, sends the names, starts the capture, and
        /// launches SQL collection without waiting for it.
        /// </summary>
        public override void BeginCollection()
        {
            if (AppRunner.Settings.CollectorMode != CollectorMode.PreConfig)
            {
                Settings.Default.IgnoredPreviousConfig = false;
                Settings.Default.Save();
                bool uploadNow = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow;
                // Within this class the tabs are re-enabled only on the inventory-mode completion
                // path.
                AppRunner.UpdateTabsStatus(new List<MainMenuButtonTab> { MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit }, ButtonTabStatus.Disabled);

                // Both keys must be present, so the path below is always joined. For example,
                // FilePath C:\Kits with FileName host1 gives C:\Kits\host1.
                if (_stateManager.Contains<string>("FileName") && _stateManager.Contains<string>("FilePath"))
                {
                    var fileName = _stateManager.Get<string>("FileName");
                    var filePath = _stateManager.Contains<string>("FilePath") ? System.IO.Path.Combine(_stateManager.Get<string>("FilePath"), fileName) : fileName;
                    // Serialized as
                    // {"messageName":"setSiokitFileName","data":{"filePath":"C:\\Kits\\host1"}}.
                    // The target gets the full path, while the SQL service gets only the file
                    // name.
                    var message = new { messageName = "setSiokitFileName", data = new { filePath } };
                    var commandString = JsonConvert.SerializeObject(message);
                    _targetManager.DoTarget2GenericMethod(null, commandString);
                    _sqlIntegrationService.SetSiokitFileName(fileName);
                }

                if (_stateManager.Contains<string>("ProjectName"))
                {
                    var projectName = _stateManager.Get<string>("ProjectName");
                    var message = new { messageName = "setProjectName", data = new { projectName } };
                    var commandString = JsonConvert.SerializeObject(message);
                    _targetManager.DoTarget2GenericMethod(null, commandString);
                    _sqlIntegrationService.SetOpProjectName(projectName);
                }

                // Started after both messages, so the target already holds the file path and
                // project name when the capture begins.
                _targetManager.StartCapture(uploadNow, true, AppRunner.Settings.Duration);

                // Runs on the thread pool and is not awaited, so BeginCollection returns while SQL
                // collection continues.
                Task.Run(CallWorkloadsCollectionWithCallback);
            }
        }

        private async Task CallWorkloadsCollectionWithCallback()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Stored under Cancellation_Token in WorkloadsDataContext, so code outside this method
            // can cancel the SQL collection through that shared context.
            WorkloadsDataContext.Upsert("Cancellation_Token", cancellationTokenSource);
            
            await _sqlIntegrationService.Collect(() =>
            {
                // When the SQL service invokes this callback, the run is completed only if an
                // earlier capture completion was deferred. If the capture has not finished yet,
                // its own CollectionComplete handles the finish.
                bool deferred;
                lock (_completionLock)
                {
                    deferred = _progressStatus == ProgressStatus.Complete;
                    _progressStatus = ProgressStatus.None;
                }
                if (deferred) { CollectionComplete(ProgressStatus.Complete); }
            },
                cancellationTokenSource.Token);
        }

        /// <summary>
        /// Ignored while a collection is already running, so repeated start notifications do not
        /// move the screens again.
        /// </summary>
        public override void CollectionStarted()
        {
            if (AppRunner.IsCollecting)
                return;

            // Picks UploadNow when the web service is connected and Backup otherwise, overwriting
            // any option chosen earlier.
            AppRunner.Settings.OutputOption = AppRunner.WebServiceConnected ? CollectorRunOutputOptions.UploadNow : CollectorRunOutputOptions.Backup;
            // The target manager must hold the run controller before its view model loads and the
            // wizard moves to it.
            _targetManager.CollectorRunController = _collectorRunController;
            _collectorRunController.LoadViewModel();
            MoveFromServerDiscoveryScreen();
            _controller.HideCollectorProcessHeader();
            AppRunner.IsCollecting = true;
        }

        /// <summary>
        /// Always clears the application's collecting state first, whatever the status, and never
        /// uses fileName. Only Complete goes further. Example: the capture completes while SQL is
        /// still running, so _progressStatus becomes Complete and the method returns. Later the SQL
        /// callback calls it again, and with all collections finished the success screen loads.
        /// </summary>
        public override void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            AppRunner.CollectionDone(ProgressStatus.None, "");
            AppRunner.IsCollecting = false;

            if (status == ProgressStatus.Complete)
            {
                lock (_completionLock)
                {
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode)
                {
                    _successControllerInventory.LoadViewModel(AppRunner.Settings.OutputOption);
                    // Inventory mode moves on from server selection with goSecondary true and
                    // re-enables the tabs that BeginCollection disabled.
                    MoveFromServerDiscoveryScreen(true);
                    AppRunner.UpdateTabsStatus(new List<MainMenuButtonTab> { MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit}, ButtonTabStatus.None);
                }
                else if (_sqlIntegrationService.AreAllCollectionsFinished)
                {
                    _progressStatus = ProgressStatus.None;
                    _successController.LoadViewModel();
                    _collectorRunController.GoNext();
                    return;
                }
                else
                {
                    _progressStatus = ProgressStatus.Complete;
                    return;
                }
                }
            }
        }

        /// <summary>
        /// Advances whichever server-selection controller was created, passing goSecondary straight
        /// to its GoNext.
        /// </summary>
        private void MoveFromServerDiscoveryScreen(bool goSecondary = false)
        {
            if (_isFeatureOpNewUx)
            {
                _selectServersStepControllerV2.GoNext(goSecondary);
            }
            else
            {
                _selectServersStepController.GoNext(goSecondary);
            }
        }

        public override void StartConnection()
        {
        }

        /// <summary>
        /// A finished Excel report counts as a completed capture and takes the same completion
        /// path.
        /// </summary>
        public override void ExcelReportComplete(string fileName)
        {
            CollectionComplete(ProgressStatus.Complete, fileName);
        }

        public override void ExcelReportError(string error, bool fatal)
        {
            // The base handler runs first. On fatal errors the old-UX server step is also told;
            // with the new UX that field is null and the call is skipped.
            base.ExcelReportError(error, fatal);
            if (fatal)
            {
                _selectServersStepController?.ExcelGenerationError();
            }
        }
    }

    public class LivestreamOptionStepController : LinkedListBaseController<Controls.Windows.Collectors.Shared.LivestreamOptionStepControl, Services.Collectors.Shared.LivestreamOptionStepService>
    {
        public LivestreamOptionStepController()
            : base(new Controls.Windows.Collectors.Shared.LivestreamOptionStepControl())
        {
            _service = new Services.Collectors.Shared.LivestreamOptionStepService(this);
            _panel.DataContext = _service.GetViewModel();
            _persistentCaller = true;
        }

        /// <summary>
        /// Preselects the run option each time the step activates. Unregistered users always get
        /// InventoryMode. An unset option (the enum's default value) or UploadKit becomes
        /// UploadNow. Any other option, such as Backup, is kept.
        /// </summary>
        protected override void OnActive()
        {
            var vm = (Models.ViewModels.Collectors.Shared.LivestreamOptionStepViewModel)_panel.DataContext;

            if (Helper.MetaFileHelper.IsUnregisteredUser)
            {
                vm.RunOption.Value = CollectorRunOutputOptions.InventoryMode;
            }
            else if (AppRunner.Settings.OutputOption == default(CollectorRunOutputOptions) || AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadKit)
            {
                vm.RunOption.Value = CollectorRunOutputOptions.UploadNow;
            }
            else
            {
                vm.RunOption.Value = AppRunner.Settings.OutputOption;
            }
        }

        /// <summary>
        /// The step is skipped only when inventory mode is combined with PreConfig mode.
        /// </summary>
        public override bool CanBeActive()
        {
            return !(AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode && AppRunner.Settings.CollectorMode == Utility.Classes.CollectorMode.PreConfig);
        }
    }

    public class SavedConfigOptionStepController : LinkedListBaseController<Controls.DiscoveryPhaseSteps.SavedConfigOptionStepControl, Services.DiscoveryPhaseSteps.SavedConfigOptionStepService>
    {
        public SavedConfigOptionStepController()
            : base(new Controls.DiscoveryPhaseSteps.SavedConfigOptionStepControl())
        {
            _service = new Services.DiscoveryPhaseSteps.SavedConfigOptionStepService(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
