/*
 * Defines the Avamar collection flow. It creates five wizard step controllers and adds their
 * panels in order, then wires them into a chain: the livestream step branches to either project
 * naming or backup collection, and both lead to the run-progress step. When collection begins, it
 * registers one Avamar target per selected file. InitializeStepControllers must run before
 * StepChainOfResponsibility, because the chain uses the fields it fills.
 */
namespace SeltaRio.Controllers.Windows.Collectors
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors;
using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Controller to handle Avamar Collector types
    /// </summary>
    [AssetType(CollectionType.Avamar, CollectionCategory.DataProtection, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class AvamarController : AssetTypeBase
    {
        #region Step Controllers

        /// <summary>
        /// Step controllers are created in InitializeStepControllers and stay null until then.
        /// </summary>
        private FileSelectionController _fileSelectionController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private ProjectNameController _projectNameController;
        private BackupCollectionController _backupCollectionController;
        private CollectorRunProgressController _collectorRunProgressController;
        #endregion

        /// <summary>
        /// Storage type property
        /// </summary>
        public override CollectionType AssetType => CollectionType.Avamar;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Collector process controller</param>
        public AvamarController(CollectorProcessController controller) : base(controller)
        {
        }

        /// <summary>
        /// Initializes all step controllers
        /// </summary>
        protected override void InitializeStepControllers()
        {
            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            // The backup step's view model is loaded up front in an empty state:
            // ProgressStatus.None, a null argument and CollectionType.None.
            _backupCollectionController.LoadViewModel(Utility.Enums.ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // The progress controller is also published through shared settings;
            // MainMenuController.ResetCollectorProcess clears this reference again for collection
            // types other than SyvoVel.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;
            SetSteps(_backupCollectionController, _projectNameController);
        }

        /// <summary>
        /// Sets up chain of responsibility pattern between the step controllers
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            _fileSelectionController.SetChainLinks(_livestreamOptionStepController);
            // File selection is the only step given SetStepActive here, and it is passed false.
            _fileSelectionController.SetStepActive(false);

            // The livestream step gets two links, project name and backup collection, and both of
            // those lead to the same run-progress step.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }

        /// <summary>
        /// Starts the connection for the selected files
        /// </summary>
        public override void BeginCollection()
        {
            // The provider is sized by the number of selected files, so an empty list gives a
            // provider for zero files; it is made the current connection before any target is
            // added.
            FileConnectionProvider connectionProvider = new FileConnectionProvider(AppRunner.Settings.FileList.Count);
            ConnectionHelper.Instance.SetCurrentConnection(connectionProvider, false);
            StartConnection();
        }
        /// <summary>
        /// Connect to Backup Target
        /// </summary>
        public override void StartConnection()
        {
            // Each selected file path becomes its own Avamar target; with no files, no target is
            // added.
            foreach (FileSelectionAttributeModel item in AppRunner.Settings.FileList)
            {
                _targetManager.AddAvamarTarget(item.FilePath);
            }
        }
    }
}
