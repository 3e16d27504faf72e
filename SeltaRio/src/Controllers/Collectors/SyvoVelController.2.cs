/*
 * Implements the SyvoVel collector asset type: it builds the wizard steps, links them into a
 * chain, starts capture alongside a SQL workload collection, and shows the success screens. A
 * feature flag read in InitializeStepControllers picks ServerDiscoveryController or
 * SelectServersStepController, and later methods branch on the stored flag, so step creation must
 * come before chaining and collection. Project and kit names set by earlier steps are read from
 * the shared StateManager when collection begins. _completionLock and _progressStatus make
 * whichever of capture completion or SQL completion arrives last move the wizard to the success
 * step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DotNetPLog;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;

namespace SeltaRio.Controllers.Collectors
{
    /// <summary>
    /// Registers this controller as the SyvoVel collection type in the ServerAndCloud
    /// category.
    /// </summary>
    [AssetType(CollectionType.SyvoVel, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class SyvoVelController : AssetTypeBase
    {
        /// <summary>
        /// Shared with the project-name and save-kit steps; BeginCollection reads their FileName,
        /// FilePath and ProjectName entries from it.
        /// </summary>
        private StateManager _stateManager = new StateManager();
        private SavedConfigOptionStepController _savedConfigOptionStepController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private SelectServersStepController _selectServersStepController;
        /// <summary>
        /// Created instead of _selectServersStepController when _isFeatureOpNewUx is true; only one
        /// of the two exists.
        /// </summary>
        private ServerDiscoveryController _selectServersStepControllerV2;
        private CollectorRunController _collectorRunController;
        private SuccessWindowController _successController;
        private SuccessController _successControllerInventory;
        private ProjectNameController _projectNameController;
        private SaveSIOKitController _projectSaveSIOKitController;
        private readonly SyvoVelSqlIntegrationService _sqlIntegrationService;
        private bool _isFeatureOpNewUx;
        /// <summary>
        /// Set to Complete when capture finished before the SQL collections; the SQL completion
        /// callback resets it to None.
        /// </summary>
        private ProgressStatus _progressStatus;
        /// <summary>
        /// Guards _progressStatus together with the SQL finished check so the two completion paths
        /// cannot both miss each other.
        /// </summary>
        private readonly object _completionLock = new object();

        public override CollectionType AssetType => CollectionType.SyvoVel;

        public SyvoVelController(CollectorProcessController controller) : base(controller)
        {
            // The SQL service gets its own context loggers and a WMI instance manager, and
            // registers its callback once, at construction.
            _sqlIntegrationService = new SyvoVelSqlIntegrationService(new ContextLogger(AppRunner.Trace, "SyvoVelSqlIntegrationService"), new WmiInstanceManager(new ContextLogger(AppRunner.Trace, "WmiInstanceManager"), new WmiInstanceDiscoverer()));
            _sqlIntegrationService.RegisterCallback();
        }

        private void InitializeProjectNameController()
        {
            _projectNameController = new ProjectNameController(_stateManager);
            // The project name defaults to the local machine's host name.
            _projectNameController.ViewModel.ProjectName = Dns.GetHostName();
            _projectNameController.ViewModel.DescriptionText = Strings.GetString(Strings.StringIndex.Operational_Prime_Project_Name_Description);
            AddPanel(_projectNameController.Panel);
        }

        private void InitializeSaveSIOKitController()
        {
            // Defaults go into the shared state before the save-kit controller that receives it is
            // built.
            _stateManager.Add<CollectorRunOutputOptions>("UploadOption", CollectorRunOutputOptions.Backup);
            _stateManager.Add<bool>("BindProjectNameToFileName", true);
            _projectSaveSIOKitController = new SaveSIOKitController(_stateManager);
            _projectSaveSIOKitController.ViewModel.FileName = Dns.GetHostName();
            _projectSaveSIOKitController.ViewModel.DescriptionText = Strings.GetString(Strings.StringIndex.Operational_Prime_Save_Siokit_Description);
            _projectSaveSIOKitController.ViewModel.NextButtonText = Strings.GetString(Strings.StringIndex.Next);
            AddPanel(_projectSaveSIOKitController.Panel);
        }

        protected override void InitializeStepControllers()
        {
            _isFeatureOpNewUx = AppRunner.IsNewOpUXDiscoveryEnabled();

            if (_isFeatureOpNewUx)
            {
                _selectServersStepControllerV2 = new ServerDiscoveryController();
                // Whichever discovery controller is created becomes the target manager's discovery
                // callback.
                _targetManager.ServerDiscoveryCallback = _selectServersStepControllerV2;
                AddPanel(_selectServersStepControllerV2.Panel);
            }
            else
            {
                _selectServersStepController = new SelectServersStepController(isAutoMateFeatureEnabled: false);
                _targetManager.ServerDiscoveryCallback = _selectServersStepController;
                AddPanel(_selectServersStepController.Panel);
            }

            // In Automatic mode no saved-config, project, save-kit or livestream steps exist; the
            // run and both success steps are always created.
            if (AppRunner.Settings.CollectorMode != CollectorMode.Automatic)
            {
                if (AppRunner.Settings.SavedConfigDetected)
                {
                    _savedConfigOptionStepController = new SavedConfigOptionStepController();
                    AddPanel(_savedConfigOptionStepController.Panel);
                }

                InitializeProjectNameController();
                InitializeSaveSIOKitController();
                // The cast gives both branches of the conditional a common type; the saved-config
                // argument is null when no saved config was detected.
                _livestreamOptionStepController = new OpLivestreamOptionStepController(_isFeatureOpNewUx ? _selectServersStepControllerV2 : (LinkedListBaseController)_selectServersStepController,
                                                                                        _projectNameController,
                                                                                        _projectSaveSIOKitController,
                                                                                        _savedConfigOptionStepController);
                AddPanel(_livestreamOptionStepController.Panel);
            }

            _collectorRunController = new CollectorRunController();
            AddPanel(_collectorRunController.Panel);
            _successController = new SuccessWindowController();
            AddPanel(_successController.Panel);

            _successControllerInventory = new SuccessController();
            AddPanel(_successControllerInventory.Panel);
        }

        /// <summary>
        /// Outside Automatic mode the chain is livestream, project name, save kit, the optional
        /// saved-config step, discovery, then run, with inventory success as discovery's second
        /// link; the run step always links to success.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            if (AppRunner.Settings.CollectorMode != CollectorMode.Automatic)
            {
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
                    // The second link is the inventory success step, reached when
                    // MoveFromServerDiscoveryScreen passes true.
                    _selectServersStepControllerV2.SetChainLinks(_collectorRunController, _successControllerInventory);
                }
                else
                {
                    _selectServersStepController.SetChainLinks(_collectorRunController, _successControllerInventory);
                }
                // The livestream step is marked inactive outside Automatic mode; in Automatic mode
                // the run step is marked inactive instead.
                _livestreamOptionStepController.SetStepActive(false);
            }
            else
            {
                _collectorRunController.SetStepActive(false);
            }

            _collectorRunController.SetChainLinks(_successController);

        }

        public override void BeginCollection()
        {
            // In PreConfig mode this method does nothing.
            if (AppRunner.Settings.CollectorMode != CollectorMode.PreConfig)
            {
                // The ignored-previous-config flag is cleared and persisted before each
                // collection.
                Properties.Settings.Default.IgnoredPreviousConfig = false;
                Properties.Settings.Default.Save();

                var uploadNow = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow;

                // These tabs stay disabled during collection; the inventory completion path sets
                // them back to None.
                AppRunner.UpdateTabsStatus(new List<MainMenuButtonTab>{ MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit }, ButtonTabStatus.Disabled);
                if (_stateManager.Contains<string>("FileName") && 
                    _stateManager.Contains<string>("FilePath"))
                {
                    var fileName = _stateManager.Get<string>("FileName");
                    // Example: FilePath "C:\Out" and FileName "kit" give "C:\Out\kit" for the
                    // target manager.
                    var filePath = _stateManager.Contains<string>("FilePath") ? Path.Combine(_stateManager.Get<string>("FilePath"), fileName) : fileName;
                    var target2Payload = JsonConvert.SerializeObject(new { Method = "setSiokitFileName", Message = new { FileName = filePath } });
                    // The target manager gets the full path; the SQL service gets only the name,
                    // which it builds into its own kit name in the application folder.
                    _targetManager.DoTarget2GenericMethod(null, target2Payload);
                    _sqlIntegrationService.SetSiokitFileName(fileName);
                }

                if (_stateManager.Contains<string>("ProjectName"))
                {
                    var projectName = _stateManager.Get<string>("ProjectName");
                    var target2Payload = JsonConvert.SerializeObject(new { Method = "setProjectName", Message = new { ProjectName = projectName } });
                    _targetManager.DoTarget2GenericMethod(null, target2Payload);
                    _sqlIntegrationService.SetOpProjectName(projectName);
                }

                // Capture starts first; the SQL collection then runs on the thread pool, and this
                // method returns without waiting for it.
                _targetManager.StartCapture(uploadNow, isAutoMateFeatureEnabled: true, AppRunner.Settings.Duration);
                Task.Run(CallWorkloadsCollectionWithCallback);
            }
        }

        private async Task CallWorkloadsCollectionWithCallback()
        {
            // The token source is stored in WorkloadsDataContext under "Cancellation_Token", where
            // other code can get it back.
            var cancellationToken = new CancellationTokenSource();
            WorkloadsDataContext.Upsert("Cancellation_Token", cancellationToken);
            await _sqlIntegrationService.Collect(() =>
            {
                lock (_completionLock)
                {
                    // Runs only if capture already reported completion; otherwise
                    // CollectionComplete will later see the collections finished and proceed
                    // itself.
                    if (_progressStatus == ProgressStatus.Complete)
                    {
                        _progressStatus = ProgressStatus.None;
                        // The lock is re-entrant, so the nested CollectionComplete can take it
                        // again on this thread, and resetting to None first stops a second
                        // hand-off.
                        CollectionComplete(ProgressStatus.Complete);
                    }
                }
            }, cancellationToken.Token);
        }

        public override void CollectionStarted()
        {
            // A second start while collecting is ignored.
            if (AppRunner.IsCollecting)
            {
                return;
            }

            // Replaces the chosen output option: UploadNow when the web service is connected,
            // Backup otherwise.
            AppRunner.Settings.OutputOption = AppRunner.WebServiceConnected ? CollectorRunOutputOptions.UploadNow : CollectorRunOutputOptions.Backup;
            _targetManager.CollectorRunController = _collectorRunController;
            _collectorRunController.LoadViewModel();
            // False takes discovery's first link, the run step.
            MoveFromServerDiscoveryScreen(false);
            _controller.HideCollectorProcessHeader();
            AppRunner.IsCollecting = true;
        }

        public override void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            // The global collection state is cleared on every call, whatever the status, before
            // the status is checked.
            AppRunner.CollectionDone(ProgressStatus.None);
            AppRunner.IsCollecting = false;

            if (status == ProgressStatus.Complete)
            {
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode)
                {
                    _successControllerInventory.LoadViewModel(AppRunner.Settings.OutputOption);
                    // True takes discovery's second link, the inventory success step.
                    MoveFromServerDiscoveryScreen(true);

                    //Show Inventory Results
                    AppRunner.UpdateTabsStatus(new List<MainMenuButtonTab>{ MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit }, ButtonTabStatus.None);
                }
                else
                {
                    lock (_completionLock)
                    {
                        if (_sqlIntegrationService.AreAllCollectionsFinished)
                        {
                            _successController.LoadViewModel();
                            _collectorRunController.GoNext();
                        }
                        else
                        {
                            // The SQL collections are still running, so the hand-off to the
                            // success step is left to their callback.
                            _progressStatus = ProgressStatus.Complete;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// goSecondary picks between the first and second chain links of whichever discovery
        /// controller exists.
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

        public override void ExcelReportComplete(string fileName)
        {
            // A finished Excel report is treated as a completed collection.
            CollectionComplete(ProgressStatus.Complete, fileName);
        }
 
        public override void ExcelReportError(string error, bool fatal)
        {
            base.ExcelReportError(error, fatal);
            if (fatal)
            {
                // The null-conditional skips this when the new UX created
                // ServerDiscoveryController instead.
                _selectServersStepController?.ExcelGenerationError();
            }
        }
    }
}
