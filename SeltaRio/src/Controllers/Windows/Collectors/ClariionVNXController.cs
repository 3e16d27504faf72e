/*
 * Builds and wires the step panels for a ClariionVNX storage collection, then starts collection
 * from files the user has chosen. InitializeStepControllers creates every step controller and adds
 * its panel. StepChainOfResponsibility then links those same fields into a chain, so it depends on
 * them having been created first. The chain runs from folder selection through file validation,
 * file selection and the livestream option. There it branches to either project naming or backup
 * collection, and both branches end at run progress. BeginCollection makes a file-based connection
 * current and hands the first selected file and folder to the target manager.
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
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// Registers this controller for the ClariionVNX collection type in the Storage category.
    /// </summary>
    [AssetType(CollectionType.ClariionVNX, CollectionCategory.Storage)]
    [ExcludeFromCodeCoverage]
    public sealed class ClariionVNXController : AssetTypeBase
    {
        #region ControllerInstances

        /// <summary>
        /// The step controllers below are created in InitializeStepControllers and stay null until
        /// then.
        /// </summary>
        FolderSelectionController _folderSelectionController;
        FileListValidationController _fileListValidationController;
        FileSelectionController _fileSelectionController;
        LivestreamOptionStepController _livestreamOptionStepController;

        ProjectNameController _projectNameController;

        BackupCollectionController _backupCollectionController;
        CollectorRunProgressController _collectorRunProgressController;

        #endregion

        #region Properties
        public override CollectionType AssetType => CollectionType.ClariionVNX;

        #endregion

        #region Constructor

        public ClariionVNXController(CollectorProcessController controller) : base(controller)
        {
        }

        #endregion

        #region Methods

        #region IControllerBase Methods

        /// <summary>
        /// Each step controller is created and its panel added in the order listed. The panels are
        /// therefore added folder selection first and run progress last.
        /// </summary>
        protected override void InitializeStepControllers()
        {
            _folderSelectionController = new FolderSelectionController(CollectionType.ClariionVNX);
            AddPanel(_folderSelectionController.Panel);

            _fileListValidationController = new FileListValidationController();
            AddPanel(_fileListValidationController.Panel);

            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            // LoadViewModel is called with ProgressStatus.None after the backup panel has been
            // added, so the backup step starts with no progress recorded.
            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            _backupCollectionController.LoadViewModel(ProgressStatus.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Publishes the run progress controller through the shared application settings, where
            // other code reads it from AppRunner.Settings instead of from this instance.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;

            // Passes the two steps that the livestream option links to in
            // StepChainOfResponsibility, backup collection first and project name second.
            SetSteps(_backupCollectionController, _projectNameController);
        }

        /// <summary>
        /// Uses the fields set in InitializeStepControllers, so calling it before them would throw
        /// a NullReferenceException on the first SetChainLinks.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            #region Step Linking

            // Nothing links to folder selection, so it is the head of the chain; SetStepActive is
            // called with false on it.
            _folderSelectionController.SetChainLinks(_fileListValidationController, null);
            _folderSelectionController.SetStepActive(false);

            _fileListValidationController.SetChainLinks(_fileSelectionController, null);

            _fileSelectionController.SetChainLinks(_livestreamOptionStepController, null);

            // The livestream option is the only step with a second link, which makes it the point
            // where the flow splits between project naming and backup collection.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);

            // Project naming and backup collection both lead to the same run progress step, so the
            // two branches join again there.
            _projectNameController.SetChainLinks(_collectorRunProgressController, null);

            _backupCollectionController.SetChainLinks(_collectorRunProgressController, null);

            #endregion
        }

        public override void BeginCollection()
        {
            // The new provider is made the current connection on the shared ConnectionHelper
            // before StartConnection runs.
            FileConnectionProvider fileConnectionProvider = new FileConnectionProvider(1);
            ConnectionHelper.Instance.SetCurrentConnection(fileConnectionProvider);
            StartConnection();
        }

        public override void StartConnection()
        {
            // Takes index 0 of both FileList and FolderList, so each must hold at least one entry
            // or this throws. The first folder's files are turned into an array of their paths and
            // passed together with the first file's path.
            _targetManager.AddVnxTarget(AppRunner.Settings.FileList[0].FilePath, AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(s => s.FilePath).ToArray());
        }

        #endregion

        #endregion
    }
}
