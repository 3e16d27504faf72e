/*
 * Registers Hitachi storage collection as an asset type that works from local files rather than a
 * live array. InitializeStepControllers creates each step's controller and panel.
 * StepChainOfResponsibility links the steps in this order: cluster selection (set inactive),
 * folder selection, file list validation, livestream option, then project name or backup, then run
 * progress. BeginCollection makes a FileConnectionProvider the current connection and then calls
 * StartConnection. StartConnection serializes the first folder's file paths into a JSON extension
 * and registers a target with it.
 */
using System.Linq;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;

using Newtonsoft.Json;

namespace SeltaRio.Controllers.Windows.Collectors
{
    [AssetType(CollectionType.Hitachi, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class HitachiController : AssetTypeBase
    {
        HitachiClusterSelectionController _hitachiClusterSelectionController;
        FolderSelectionController _folderSelectionController;
        FileListValidationController _fileListValidationController;
        FileSelectionController _fileSelectionController;
        LivestreamOptionStepController _livestreamOptionStepController;
        ProjectNameController _projectNameController;
        BackupCollectionController _backupCollectionController;
        CollectorRunProgressController _collectorRunProgressController;

        public override CollectionType AssetType => CollectionType.Hitachi;

        public HitachiController(CollectorProcessController controller)
            : base(controller)
        { }

        protected override void InitializeStepControllers()
        {
            // Add Panel Controllers
            _hitachiClusterSelectionController = new HitachiClusterSelectionController(CollectionType.Hitachi);
            AddPanel(_hitachiClusterSelectionController.Panel);
            _folderSelectionController = new FolderSelectionController(CollectionType.Hitachi, false);
            AddPanel(_folderSelectionController.Panel);
            _fileListValidationController = new FileListValidationController();
            AddPanel(_fileListValidationController.Panel);
            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);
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
            // Placed on the shared settings so code outside this controller can reach the run
            // progress screen.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;
            // Add steps to Step Controller
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            _hitachiClusterSelectionController.SetChainLinks(_folderSelectionController);
            _hitachiClusterSelectionController.SetStepActive(false);
            _folderSelectionController.SetChainLinks(_fileListValidationController);
            _fileListValidationController.SetChainLinks(_livestreamOptionStepController);
            // The livestream option step has two successors: project name and backup.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            // Both branches end at the same run progress step.
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }

        public override void BeginCollection()
        {
            FileConnectionProvider connection = new FileConnectionProvider(1);
            // The current connection is set before StartConnection runs, because StartConnection
            // is called right after it.
            ConnectionHelper.Instance.SetCurrentConnection(connection, false);
            StartConnection();
        }

        public override void StartConnection()
        {
            // Only the first folder's files are sent, and an empty FolderList throws here. Paths
            // are JSON-escaped, so C:\a.nar becomes the array ["C:\\a.nar"].
            string fileList = JsonConvert.SerializeObject(
                                    AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(s => s.FilePath).ToArray());

            // fileList is already valid JSON, so this concatenation yields valid JSON, for example
            // {"RequiresCredentials" : false, "Address" : null,"Extension":{ "Files"
            // :["C:\\a.nar"]}}.
            string extension = "{\"RequiresCredentials\" : false, \"Address\" : null,\"Extension\":{ \"Files\" :" + fileList + "}}";
            // The target type is the enum name of the current collection type in settings, for
            // example "Hitachi", not this class's AssetType.
            string targetType = AppRunner.Settings.CurrentCollectionType.ToString();
            _targetManager.AddTarget2(targetType, extension);
        }
    }
}
