/*
 * Registers NetApp storage collection as an asset type with an optional performance collection
 * route. The step chain runs cluster selection (set inactive), warning, livestream option, then
 * project name or backup. From either of those it goes to run progress or to performance progress,
 * and performance progress in turn leads to run progress. Settings.WithPerformanceCollection
 * decides the route. CollectionStarted uses it to send progress reports to the performance screen.
 * CollectionComplete uses it to hand completion to that screen instead of the base handling. The
 * flag is cleared on completion, so each performance run has to enable it again.
 */
using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    [AssetType(CollectionType.NetApp, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class NetAppController : AssetTypeBase
    {
        // Declare your controllers
        ClusterSelectionController _clusterSelectionController;
        /// <summary>
        /// Built in InitializeStepControllers and exposed through
        /// GetPerformanceCollectionProgressController. It is also swapped in as the target
        /// manager's run controller for performance runs.
        /// </summary>
        PerformanceCollectionProgressController _performanceCollectionProgressController;
        WarningController _warningController;
        LivestreamOptionStepController _livestreamOptionStepController;
        ProjectNameController _projectNameController;
        BackupCollectionController _backupCollectionController;
        CollectorRunProgressController _collectorRunProgressController;

        public override CollectionType AssetType => CollectionType.NetApp;

        public NetAppController(CollectorProcessController controller) : base(controller) { }

        protected override void InitializeStepControllers()
        {
            // Add Panel Controllers
            _clusterSelectionController = new ClusterSelectionController(CollectionType.NetApp);
            AddPanel(_clusterSelectionController.Panel);
            _warningController = new WarningController(CollectionType.NetApp);
            AddPanel(_warningController.Panel);
            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);
            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);
            _performanceCollectionProgressController = new PerformanceCollectionProgressController();
            AddPanel(_performanceCollectionProgressController.Panel);
            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            // The backup panel's view model is loaded up front with an empty status, no file and
            // no collection type.
            _backupCollectionController.LoadViewModel(ProgressStatus.None, null, CollectionType.None);
            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Stored on the shared settings so code outside this controller can reach the run
            // progress screen.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;
            // Add steps to Step Controller
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            _clusterSelectionController.SetChainLinks(_warningController);
            _clusterSelectionController.SetStepActive(false);
            _warningController.SetChainLinks(_livestreamOptionStepController);
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            // Project name and backup both have two successors: run progress and performance
            // progress.
            _projectNameController.SetChainLinks(_collectorRunProgressController, _performanceCollectionProgressController);
            _performanceCollectionProgressController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController, _performanceCollectionProgressController);
        }

        public override void StartConnection()
        {
            // Uses the name of the target that ConnectionHelper already holds, so a current target
            // must be set before this call.
            _targetManager.AddRemoteTarget(ConnectionHelper.Instance.CurrentTarget.Name, TargetProtocol.NetApp);
        }

        public PerformanceCollectionProgressController GetPerformanceCollectionProgressController()
        {
            return _performanceCollectionProgressController;
        }

        public override void CollectionStarted()
        {
            // A second call while a collection is running returns early, so the output option and
            // run controller are not set twice.
            if (AppRunner.IsCollecting) return;

            if (AppRunner.Settings.WithPerformanceCollection)
            {
                // With performance collection, output goes to the web service when that is
                // connected, else to a package file.
                AppRunner.Settings.OutputOption = AppRunner.WebServiceConnected ? CollectorRunOutputOptions.UploadNow : CollectorRunOutputOptions.CreatePackage;

                // Progress reports go to the performance screen instead of the normal run
                // progress screen, as its completion does.
                _targetManager.CollectorRunController = _performanceCollectionProgressController;
                _performanceCollectionProgressController.LoadViewModel();
            }

            // The header is hidden and IsCollecting is set on both routes, with or without
            // performance collection.
            _controller.HideCollectorProcessHeader();
            AppRunner.IsCollecting = true;
        }

        public override void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            // On the performance route the performance screen receives the completion. The flag is
            // then cleared, and the base completion handling is skipped by the return.
            if (AppRunner.Settings.WithPerformanceCollection)
            {
                _performanceCollectionProgressController.SignalRunCompleted(status);
                AppRunner.Settings.WithPerformanceCollection = false;
                return;
            }

            // Normal runs fall through to the base class completion.
            base.CollectionComplete(status, fileName);
        }
    };
}
