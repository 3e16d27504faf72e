/*
 * Runs the VMAX 1/2 collection wizard. It creates every step controller, adds each panel, and
 * links the steps into a chain whose entry point is one of two folder-selection steps, chosen by
 * IsLegacy. On the legacy path, a toggle decides whether a file-selection step sits before
 * validation. Both paths lead to the livestream option, then to either project naming or backup,
 * and end at run progress. BeginCollection installs a file connection provider and then registers
 * the targets built from the selected files and folder.
 */
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Helper;
using GartaTro.Consumer.Uploader;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    [AssetType(CollectionType.VMAX_1_2, CollectionCategory.Storage)]
    [ExcludeFromCodeCoverage]
    public sealed class VMAXController : AssetTypeBase
    {
        #region ControllerInstances

        VMAXFileValidationController _vmaxFileValidationController;

        /// <summary>
        /// There are two folder-selection steps, a legacy one and a non-legacy one.
        /// StepChainOfResponsibility passes only one of them to SetStepActive.
        /// </summary>
        FolderSelectionController _folderSelectionControllerLegacy;

        FolderSelectionController _folderSelectionController3;

        FileSelectionController _fileSelectionController;

        LivestreamOptionStepController _livestreamOptionStepController;

        ProjectNameController _projectNameController;

        BackupCollectionController _backupCollectionController;

        CollectorRunProgressController _collectorRunProgressController;

        #endregion

        #region Properties
        public override CollectionType AssetType => CollectionType.VMAX_1_2;

        #endregion

        #region Constructor

        public VMAXController(CollectorProcessController controller) : base(controller)
        {
        }

        #endregion

        #region Methods

        #region IControllerBase Methods
        protected override void InitializeStepControllers()
        {
            _folderSelectionControllerLegacy = new FolderSelectionController(CollectionType.VMAX_1_2, isLegacy: true);
            AddPanel(_folderSelectionControllerLegacy.Panel);

            _folderSelectionController3 = new FolderSelectionController(CollectionType.VMAX_1_2);
            AddPanel(_folderSelectionController3.Panel);

            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);

            // Passing false defers building the validation view model until its OnLoad runs.
            _vmaxFileValidationController = new VMAXFileValidationController(false);
            AddPanel(_vmaxFileValidationController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            _backupCollectionController.LoadViewModel(ProgressStatus.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // The progress step is published through the shared settings object so that code
            // outside this controller can reach it.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;

            SetSteps(_backupCollectionController, _projectNameController);
        }

        /// <summary>
        /// This method reads the step fields assigned in InitializeStepControllers, so those fields
        /// must already be set when it runs.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            if (AppRunner.Settings.IsLegacy)
            {
                _folderSelectionControllerLegacy.SetStepActive(false);
            }
            else
            {
                _folderSelectionController3.SetStepActive(false);
            }

            #region Path Switching
            // With the toggle on, the legacy folder step links straight to validation and skips
            // file selection. Otherwise the path is folder, then file selection, then validation.
            if (AppRunner.IsPmax4ToggleEnabled())
            {
                _folderSelectionControllerLegacy.SetChainLinks(_vmaxFileValidationController, null);
            }
            else
            {
                _folderSelectionControllerLegacy.SetChainLinks(_fileSelectionController, null);
                _fileSelectionController.SetChainLinks(_vmaxFileValidationController, null);
            }
            #endregion

            // The non-legacy folder step skips validation entirely and goes straight to the
            // livestream option.
            _folderSelectionController3.SetChainLinks(_livestreamOptionStepController, null);
            _vmaxFileValidationController.SetChainLinks(_livestreamOptionStepController, null);

            // The livestream step has two onward links, project name and backup, and both of them
            // end at run progress.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);

            _projectNameController.SetChainLinks(_collectorRunProgressController, null);

            _backupCollectionController.SetChainLinks(_collectorRunProgressController, null);
        }

        public override void BeginCollection()
        {
            FileConnectionProvider fileConnectionProvider = new FileConnectionProvider(1);
            // The file provider is made the current connection before StartConnection registers
            // any targets.
            ConnectionHelper.Instance.SetCurrentConnection(fileConnectionProvider);
            StartConnection();
        }

        public override void StartConnection()
        {
            if (AppRunner.Settings.IsLegacy)
            {
                // The legacy path uses the first selected file plus every file in the first
                // selected folder. Index 0 needs at least one entry in FileList and in FolderList.
                _targetManager.AddVmax1_2Target(AppRunner.Settings.FileList[0].FilePath, AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(s => s.FilePath).ToArray());
            }
            else
            {
                // The non-legacy path passes an empty string in place of a file path and uses only
                // the folder's files.
                _targetManager.AddVmax3Target("", AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(s => s.FilePath).ToArray());
            }
        }

        #endregion

        #endregion
    }
}
