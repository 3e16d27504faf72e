/*
 * Defines the TSM data-protection asset type. It builds the wizard's step panels, links them into
 * a chain, and at collection time turns the selected files or folders into TSM targets.
 * InitializeStepControllers must run before StepChainOfResponsibility, since the chain links the
 * controllers it creates, and both follow the same feature toggle. When the toggle is on, only a
 * decommissioning panel pointing to the asset type's support site is built. Otherwise the flow
 * starts with an OS-type choice that branches to folder or file selection, passes the livestream
 * option, forks into project name or backup, and ends at the run-progress step.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Options;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

using AssetTypeBase = SeltaRio.Controllers.Base.AssetTypeBase;

namespace SeltaRio.Controllers.Windows.Collectors
{
    [AssetType(CollectionType.TSM, CollectionCategory.DataProtection)]
    [ExcludeFromCodeCoverage]
    public sealed class TSMController : AssetTypeBase
    {
        private readonly string DPS_DECOMISSION_TSM_TOGGLE = "02_2024_53650_DPS_DECOMISSION_TSM";
        private bool _isTsmDecommissioningtoggled;
        private DpsDecommissioningController _dpsDecommissioningController;

        private FileValidationOsTypeController _fileValidationOsTypeController;
        private FolderSelectionController _folderSelectionController;
        private FileSelectionController _fileSelectionController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private ProjectNameController _projectNameController;
        private BackupCollectionController _backupCollectionController;
        private CollectorRunProgressController _collectorRunProgressController;
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        public override CollectionType AssetType => CollectionType.TSM;

        public TSMController(CollectorProcessController controller)
            : base(controller)
        {
        }

        protected override void InitializeStepControllers()
        {
            // The toggle result is kept in a field so StepChainOfResponsibility follows the same
            // branch as the panels built here.
            _isTsmDecommissioningtoggled = AppRunner.IsFeatureToggleEnabled(DPS_DECOMISSION_TSM_TOGGLE);
            if (_isTsmDecommissioningtoggled)
            {
                var decomisioningOptions = getDpsDecomisioningOptions();
                _dpsDecommissioningController = new DpsDecommissioningController(decomisioningOptions);
                AddPanel(_dpsDecommissioningController.Panel);
                // Returning early means none of the regular step controllers exist in this mode,
                // so the chain must not link them.
                return;
            }

            _fileValidationOsTypeController = new FileValidationOsTypeController();
            AddPanel(_fileValidationOsTypeController.Panel);

            _folderSelectionController = new FolderSelectionController(CollectionType.TSM);
            AddPanel(_folderSelectionController.Panel);

            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            // The backup step binds its view model only through LoadViewModel, so it is loaded
            // here with no progress yet.
            _backupCollectionController.LoadViewModel(ProgressStatus.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // The progress controller is stored in the shared settings so code outside this class
            // can reach the run-progress step.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;

            // The backup and project-name controllers are the two alternatives that follow the
            // livestream option step.
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            if (_isTsmDecommissioningtoggled)
            {
                _dpsDecommissioningController.SetStepActive(false);
                return;
            }

            // The OS-type step is the entry point; folder and file selection both lead to the same
            // livestream option step.
            _fileValidationOsTypeController.SetChainLinks(_folderSelectionController, _fileSelectionController);
            _fileValidationOsTypeController.SetStepActive(false);

            _folderSelectionController.SetChainLinks(_livestreamOptionStepController);
            _fileSelectionController.SetChainLinks(_livestreamOptionStepController);

            // From the livestream option the chain forks into project name or backup, and both end
            // at the run-progress step.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }
        public override void BeginCollection()
        {
            //Update FileConnection object with number of files selected.
            int numOfConnections = AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0 ? AppRunner.Settings.FolderList.Count : AppRunner.Settings.FileList.Count;
            // The connection count is the number of selected folders when there are any, otherwise
            // the number of selected files; for example 3 folders and 1 file give a count of 3.
            FileConnectionProvider fileAttributes = new FileConnectionProvider(numOfConnections);

            //Pass connection object to assigner to generate array of Connections
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentConnection(fileAttributes, false);

            // Targets are added only after the connection helper has been given the connection
            // count.
            StartConnection();
        }
        public override void StartConnection()
        {
            // add all found files from all folders to this target
            if (AppRunner.Settings.FileList != null && AppRunner.Settings.FileList.Count > 0) // handle single file selection TSM use cases
            {
                // one and only one file selected
                var files = new string[] { AppRunner.Settings.FileList[0].FilePath };
                // When any file is selected only the first one becomes a target and folders are
                // ignored; with files a and b, only a is added.
                _targetManager.AddTsmTarget(files);
                return;
            }

            // Otherwise each folder becomes one target holding the paths of all files found in it,
            // so two folders of 5 and 3 files give two targets.
            foreach (var folder in AppRunner.Settings.FolderList)
                _targetManager.AddTsmTarget(folder.FilesInFolderDirectory.Select(s => s.FilePath).ToArray());
        }
        private DpsDecomisioningOptions getDpsDecomisioningOptions()
        {
            // The decommissioning options carry only the support-site link for this asset type.
            return new DpsDecomisioningOptions
            {
                KBArticleLink = CollectionTypeInstance.GetSupportSite(AssetType),
            };
        }
    }
}
