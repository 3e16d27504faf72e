using SeltaRio.Controls.Windows.Collectors;
using System.Diagnostics.CodeAnalysis;
using System.Windows;


using SeltaRio.Controllers.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Interfaces;
using SeltaRio.Models;
using SeltaRio.Services.Collectors;



using SeltaRio.Utility.Helper.AssetType;
using Collector.UI.Models;

using SeltaRio.Utility.Validation;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors.Storage.VMAX.PowerMaxLegacy;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Controls.Pages.Collectors.Shared;

namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// Wizard for VMAX_3: performance options, telemetry files, performance files, array ID, then
    /// livestream, project name or backup, and run progress.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AssetType(CollectionType.VMAX_3, CollectionCategory.Storage)]
    public sealed class VMAX3Controller : AssetTypeBase
    {
        public override CollectionType AssetType => CollectionType.VMAX_3;

        private VMAX3FileSelectionController _vmax3FileSelectionController ;
        private SymIdSelectionController _symIdSelectionController ;
        private Controllers.Collectors.PerformanceConfigSelectionController _performanceConfigSelectionController ;
        private VMAX3PerfFileSelectionController _vmax3PerfFileSelectionController ;
        private LivestreamOptionStepController _livestreamOptionStepController ;
        private ProjectNameController _projectNameController ;
        private BackupCollectionController _backupCollectionController ;
        private CollectorRunProgressController _collectorRunProgressController ;

        public VMAX3Controller(CollectorProcessController controller) : base(controller)
        {
 
        }

        protected override void InitializeStepControllers()
        {
            _performanceConfigSelectionController = new Controllers.Collectors.PerformanceConfigSelectionController();    
            AddPanel(_performanceConfigSelectionController.Panel);
            
            _vmax3FileSelectionController = new VMAX3FileSelectionController();
            AddPanel(_vmax3FileSelectionController.Panel);
            
            _vmax3PerfFileSelectionController = new VMAX3PerfFileSelectionController();
            AddPanel(_vmax3PerfFileSelectionController.Panel);

            _symIdSelectionController = new SymIdSelectionController(CollectionType.VMAX_3);
            AddPanel(_symIdSelectionController.Panel);


            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);

            // Loads the backup view model with empty values so the panel has a model before it is
            // first shown.
            _backupCollectionController.LoadViewModel(ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Shared through settings so other code can reach the run progress step for this
            // collection.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;

            SetSteps( _backupCollectionController,  _projectNameController);
        }
        /// <summary>
        /// Each SetChainLinks call takes a next step and an alternate step; null means the step has
        /// only one way forward.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            // The performance step is marked not active, so the chain does not start with it
            // shown.
            _performanceConfigSelectionController.SetStepActive(false);
            _performanceConfigSelectionController
                .SetChainLinks(_vmax3FileSelectionController, null);

           
           _vmax3FileSelectionController
                .SetChainLinks(_symIdSelectionController, null);

            // After an array ID is chosen the flow goes to livestream, or else to performance file
            // selection.
            _symIdSelectionController
                .SetChainLinks(_livestreamOptionStepController,_vmax3PerfFileSelectionController);

            _vmax3PerfFileSelectionController
                .SetChainLinks(_livestreamOptionStepController, null);

            _livestreamOptionStepController
               .SetChainLinks(_projectNameController, _backupCollectionController);

            _projectNameController
               .SetChainLinks(_collectorRunProgressController, null);
            
            _backupCollectionController
              .SetChainLinks(_collectorRunProgressController, null);

            // Registers the VMAX3 target with an empty JSON object as its settings.
            _targetManager.AddTarget2("VMAX3","{}");
        }
        public override void BeginCollection()
        {
            AppRunner.BeginCollection();
        }
        public override void StartConnection()
        {
        }
    }

    /// <summary>
    /// PowerMax wizard. With the Pmax4 toggle on it builds the full step chain on a shared
    /// StateManager; with the toggle off it has only the family step.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AssetType(CollectionType.VMAXPowerMax, CollectionCategory.Storage)]
    public sealed class VMAXPowerMaxController : AssetTypeBase
    {
        private VMAXFamilyController _vmaxFamilyController ;
        private VMAXFamilyV2Controller _vmaxFamilyV2Controller ;
        private SymIdSelectionV2Controller _symIdSelectionV2Controller ;
        private New.PerformanceConfigSelectionController _performanceConfigSelectionController ;
        private PowerMaxLegacyFolderSelectionController _powerMaxLegacyFolderSelectionController ;
        private Controllers.Collectors.Common.ProjectNameController _projectNameController ;
        private PowerMaxPerfFileSelectionController _perfSelectionController ;
        private UploadController _projectUploadController ;
        private SaveSIOKitController _projectSaveSIOKitController ;
        private UploadOptionsController _uploadOptionsController ;
        private PackagingController _packagingController ;
        private Controllers.Collectors.Common.SuccessController _successController ;
        private SaveSIOKitController _backingSIOKitController ;
        private GatheringProgressController _gatheringCollectionProgressController ;
        private SymIdAndFamilySelectionController _symIdAndFamilySelectionController ;

        public override CollectionType AssetType => CollectionType.VMAXPowerMax;

        /// <summary>
        /// One StateManager is passed to every step so they read and write the same collection
        /// state.
        /// </summary>
        protected readonly StateManager _stateManager = new StateManager();

        public VMAXPowerMaxController(CollectorProcessController controller) : base(controller)
        {

        }

        protected override void InitializeStepControllers()
        {
            // The toggle is read here and again in StepChainOfResponsibility; both reads must give
            // the same answer, or the chain would link fields that were never created.
            if (AppRunner.IsPmax4ToggleEnabled())
            {
                // The collection type is stored before any step is built, since the steps are
                // built on this state.
                _stateManager.Add<CollectionType>("CollectionType", CollectionType.VMAXPowerMax);

                _vmaxFamilyV2Controller = new VMAXFamilyV2Controller(_stateManager, _controller);
                AddPanel(_vmaxFamilyV2Controller.Panel);

                _symIdAndFamilySelectionController = new SymIdAndFamilySelectionController(_stateManager, _controller);
                AddPanel(_symIdAndFamilySelectionController.Panel);

                _symIdSelectionV2Controller = new SymIdSelectionV2Controller(new _SymIdSelectionControlV2(), _stateManager, _controller);
                AddPanel(_symIdSelectionV2Controller.Panel);

                _performanceConfigSelectionController = new New.PerformanceConfigSelectionController(new _PerformanceConfigSelectionControl(), _stateManager);
                AddPanel(_performanceConfigSelectionController.Panel);

                _powerMaxLegacyFolderSelectionController = new PowerMaxLegacyFolderSelectionController(_stateManager);
                AddPanel(_powerMaxLegacyFolderSelectionController.Panel);

                _perfSelectionController = new PowerMaxPerfFileSelectionController(new _VMAX3PerfFileSelection(), _stateManager);
                AddPanel(_perfSelectionController.Panel);

                _uploadOptionsController = new UploadOptionsController((IStateManager)_stateManager);
                AddPanel(_uploadOptionsController.Panel);

                _projectNameController = new Controllers.Collectors.Common.ProjectNameController(_stateManager);
                AddPanel(_projectNameController.Panel);

                _projectUploadController = new UploadController(_stateManager);
                AddPanel(_projectUploadController.Panel);

                _gatheringCollectionProgressController = new GatheringProgressController(_stateManager);
                AddPanel(_gatheringCollectionProgressController.Panel);

                _projectSaveSIOKitController = new SaveSIOKitController(_stateManager);
                AddPanel(_projectSaveSIOKitController.Panel);

                // A second SaveSIOKitController on the same state; it is linked after upload,
                // while the first is linked after upload options.
                _backingSIOKitController = new SaveSIOKitController(_stateManager);
                AddPanel(_backingSIOKitController.Panel);

                _packagingController = new PackagingController(_stateManager);
                AddPanel(_packagingController.Panel);

                _successController = new Controllers.Collectors.Common.SuccessController(_stateManager);
                AddPanel(_successController.Panel);

                SetSteps(_projectSaveSIOKitController, _uploadOptionsController);
                // The return keeps the legacy family step from also being built when the toggle is
                // on.
                return;
            }

            _vmaxFamilyController = new VMAXFamilyController();
            AddPanel(_vmaxFamilyController.Panel);
        }

        protected override void StepChainOfResponsibility()
        {
            if (AppRunner.IsPmax4ToggleEnabled())
            {
                _vmaxFamilyV2Controller.SetStepActive(false);
                _vmaxFamilyV2Controller
                    .SetChainLinks(_symIdAndFamilySelectionController, null);

                _symIdAndFamilySelectionController
                    .SetChainLinks(_symIdSelectionV2Controller, null);

                _symIdSelectionV2Controller
                    .SetChainLinks(_performanceConfigSelectionController, _powerMaxLegacyFolderSelectionController);

                _powerMaxLegacyFolderSelectionController
                    .SetChainLinks(_uploadOptionsController, null);

                _performanceConfigSelectionController
                    .SetChainLinks(_perfSelectionController, _uploadOptionsController);

                _perfSelectionController
                    .SetChainLinks(_uploadOptionsController, null);

                _uploadOptionsController
                    .SetChainLinks(_projectNameController, _projectSaveSIOKitController);

                _projectNameController
                    .SetChainLinks(_gatheringCollectionProgressController, null);

                // After gathering, the flow goes to upload or else straight to packaging.
                _gatheringCollectionProgressController
                    .SetChainLinks(_projectUploadController, _packagingController);

                _projectUploadController
                    .SetChainLinks(_backingSIOKitController, null);

                // The backing save runs after upload and leads to packaging, or else to success.
                _backingSIOKitController
                    .SetChainLinks(_packagingController, _successController);

                _projectSaveSIOKitController
                    .SetChainLinks(_gatheringCollectionProgressController, null);

                _packagingController
                    .SetChainLinks(_successController, null);
                return;
            }

            // With the toggle off, only the family step exists; it is marked not active and gets
            // no chain links.
            _vmaxFamilyController.SetStepActive(false);
        }

        public override void BeginCollection()
        {
            AppRunner.BeginCollection();
        }

        public override void StartConnection()
        {
        }
    }
}
