/*
 * Asset-type controller for CollectionType.IBMStorwize in the Storage category; it connects over
 * SSH and builds the wizard's step controllers. InitializeStepControllers creates the steps and
 * adds their panels, and StepChainOfResponsibility then gives each step two linked steps.
 * CollectionStarted sends a performance run's progress to the performance progress panel.
 * CollectionComplete finishes such a run on that panel instead of going through the base
 * completion. The AppRunner.Settings.WithPerformanceCollection flag connects these methods and is
 * cleared when a performance run completes.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using System.Diagnostics.CodeAnalysis;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.IBM
{
    [AssetType(CollectionType.IBMStorwize, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public class IBMController : AssetTypeBase
    {
        private ClusterSelectionController _clusterSelectionController;

        // Performance
        private PerformanceCollectionProgressController _performanceCollectionProgressController;

        // Custom
        private LivestreamOptionStepController _livestreamOptionStepController;

        public override CollectionType AssetType => CollectionType.IBMStorwize;

        private ProjectNameController _projectNameController;
        private BackupCollectionController _backupCollectionController;
        private CollectorRunProgressController _collectorRunProgressController;
        public IBMController(CollectorProcessController controller) : base(controller)
        {
        }

        public override void StartConnection()
        {
            // The remote target is named after the current target held by the ConnectionHelper
            // singleton and uses SSH with no extra options.
            base._targetManager.AddRemoteTarget(SingeltonBase<ConnectionHelper>.Instance.CurrentTarget.Name, DotNetPLog.TargetProtocol.SSH, DotNetPLog.RemoteTargetOptions.None, null);
        }

        protected override void InitializeStepControllers()
        {
            // Panels are added in creation order: cluster selection, live-stream option, project
            // name, performance progress, backup, then run progress.
            _clusterSelectionController = new ClusterSelectionController(CollectionType.IBMStorwize);
            AddPanel(_clusterSelectionController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _performanceCollectionProgressController = new PerformanceCollectionProgressController();
            AddPanel(_performanceCollectionProgressController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            // The backup view model starts with no status, no file name and CollectionType.None.
            _backupCollectionController.LoadViewModel(ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Storing the run-progress controller in AppRunner.Settings makes it reachable outside
            // this class.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;

            // The backup and project-name controllers are the two steps handed to SetSteps.
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            // Cluster selection links only to the live-stream option and is then marked inactive.
            // The project-name and backup steps both pass run progress first and performance
            // progress second, and performance progress links only to run progress.
            _clusterSelectionController.SetChainLinks(_livestreamOptionStepController, null);
            _clusterSelectionController.SetStepActive(false);

            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);

            _projectNameController.SetChainLinks(_collectorRunProgressController, _performanceCollectionProgressController);

            _performanceCollectionProgressController.SetChainLinks(_collectorRunProgressController, null);

            _backupCollectionController.SetChainLinks(_collectorRunProgressController, _performanceCollectionProgressController);
        }

        public PerformanceCollectionProgressController GetPerformanceCollectionProgressController()
        {
            return _performanceCollectionProgressController;
        }

        public override void CollectionStarted()
        {
            // A start while AppRunner.IsCollecting is already set does nothing; the flag is set at
            // the end, so only the first call of a run does the setup.
            if (AppRunner.IsCollecting)
                return;

            // A performance run sets the output option itself: upload now when the web service is
            // connected, otherwise a package file to upload later.
            if (AppRunner.Settings.WithPerformanceCollection)
            {
                AppRunner.Settings.OutputOption = AppRunner.WebServiceConnected ? CollectorRunOutputOptions.UploadNow : CollectorRunOutputOptions.CreatePackage;

                // The performance progress controller must be wired to the target manager before
                // its view model loads, so progress from the run reaches that panel, where a
                // performance run also completes.
                base._targetManager.CollectorRunController = _performanceCollectionProgressController;
                _performanceCollectionProgressController.LoadViewModel();
            }

            base._controller.HideCollectorProcessHeader();
            AppRunner.IsCollecting = true;
        }

        public override void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            // A performance run ends on its own panel and clears the performance flag, so later
            // completions go through base unless the flag is set again; fileName is not used on
            // this path.
            if (AppRunner.Settings.WithPerformanceCollection)
            {
                _performanceCollectionProgressController.SignalRunCompleted(status);
                AppRunner.Settings.WithPerformanceCollection = false;
                return;
            }
            base.CollectionComplete(status, fileName);
        }
    }
}
