/*
 * Registers Pure storage collection as an asset type. It builds the step panels and chains cluster
 * selection (set inactive) to livestream option, then to project name or backup, with both ending
 * at run progress. StartConnection adds a remote target from the name ConnectionHelper currently
 * holds, using the Pure protocol.
 */
using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    [AssetType(CollectionType.Pure, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class PureController : AssetTypeBase
    {
        ClusterSelectionController _clusterSelectionController;
        LivestreamOptionStepController _livestreamOptionStepController;
        ProjectNameController _projectNameController;
        BackupCollectionController _backupCollectionController;
        CollectorRunProgressController _collectorRunProgressController;

        public override CollectionType AssetType => CollectionType.Pure;

        public PureController(CollectorProcessController controller) : base(controller) { }

        protected override void InitializeStepControllers()
        {
            // Add Panel Controllers
            _clusterSelectionController = new ClusterSelectionController(CollectionType.Pure);
            AddPanel(_clusterSelectionController.Panel);
            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);
            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);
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
            _clusterSelectionController.SetChainLinks(_livestreamOptionStepController);
            _clusterSelectionController.SetStepActive(false);
            // The livestream option step has two successors: project name and backup.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }

        public override void StartConnection()
        {
            // A current target must already be set in ConnectionHelper, since its name is read
            // here.
            _targetManager.AddRemoteTarget(ConnectionHelper.Instance.CurrentTarget.Name, TargetProtocol.Pure);
        }
    };
}
