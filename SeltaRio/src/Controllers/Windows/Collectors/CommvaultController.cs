/*
 * Defines the Commvault collection flow, which matches the Avamar flow except for a feature
 * toggle. When the toggle is on, a decommissioning panel carrying the Commvault support-site link
 * is added ahead of the usual steps. Chain setup then stops after calling SetStepActive(false) on
 * that panel, so the file, livestream, project, backup and progress steps are created and added
 * but never linked. When the toggle is off, the steps are chained as in the Avamar flow, and
 * collection adds one Commvault target per selected file.
 */
namespace SeltaRio.Controllers.Windows.Collectors
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Controller to handle Commvault Collector types
    /// </summary>
    [AssetType(CollectionType.Commvault, CollectionCategory.DataProtection, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class CommvaultController : AssetTypeBase
    {
        /// <summary>
        /// Set in InitializeStepControllers and read again in StepChainOfResponsibility, so the
        /// first must run before the second for both to agree.
        /// </summary>
        private bool _isCommvaultDecommissioningtoggled;
        /// <summary>
        /// Feature toggle name checked through AppRunner.IsFeatureToggleEnabled.
        /// </summary>
        private const string DPS_DECOMISSION_COMMVAULT_TOGGLE = "02_2024_53411_DPS_DECOMISSION_COMMVAULT";

        /// <summary>
        /// Created only when the toggle is on; otherwise it stays null and is never touched.
        /// </summary>
        private DpsDecommissioningController _dpsDecommissioningController;

        #region Step Controllers

        private FileSelectionController _fileSelectionController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private ProjectNameController _projectNameController;
        private BackupCollectionController _backupCollectionController;
        private CollectorRunProgressController _collectorRunProgressController;

        /// <summary>
        /// Shared helper instance, used here only to look up the support site for this asset type.
        /// </summary>
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;
        #endregion

        /// <summary>
        /// Storage type property
        /// </summary>
        public override CollectionType AssetType => CollectionType.Commvault;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Collector process controller</param>
        public CommvaultController(CollectorProcessController controller) : base(controller)
        {
        }

        /// <summary>
        /// Initializes all step controllers
        /// </summary>
        protected override void InitializeStepControllers()
        {
            _isCommvaultDecommissioningtoggled = AppRunner.IsFeatureToggleEnabled(DPS_DECOMISSION_COMMVAULT_TOGGLE);
            if (_isCommvaultDecommissioningtoggled)
            {
                // The options are built first so the decommissioning controller gets the
                // support-site link when it is constructed.
                var dpsDecomisioningOptions = getDpsDecomisioningOptions();
                _dpsDecommissioningController = new DpsDecommissioningController(dpsDecomisioningOptions);

                // This panel is added ahead of all the regular step panels.
                AddPanel(_dpsDecommissioningController.Panel);
            }

            // The regular steps are created and added whether or not the toggle is on.
            _fileSelectionController = new FileSelectionController();
            AddPanel(_fileSelectionController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);
            _backupCollectionController.LoadViewModel(Utility.Enums.ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Published through shared settings, where MainMenuController.ResetCollectorProcess
            // later clears it for non-SyvoVel runs.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;
            SetSteps(_backupCollectionController, _projectNameController);
        }

        /// <summary>
        /// Sets up chain of responsibility pattern between the step controllers
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            // With the toggle on, the method returns here and sets no chain links for the file
            // selection, livestream, project name or backup steps.
            if (_isCommvaultDecommissioningtoggled)
            {
                _dpsDecommissioningController.SetStepActive(false);
                return;
            }

            _fileSelectionController.SetChainLinks(_livestreamOptionStepController);
            _fileSelectionController.SetStepActive(false);

            // Livestream branches to project name or backup collection, and both feed the
            // run-progress step.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }

        /// <summary>
        /// Starts the connection for the selected files
        /// </summary>
        public override void BeginCollection()
        {
            // The provider count equals the number of selected files, and it becomes the current
            // connection before targets are added.
            FileConnectionProvider connectionProvider = new FileConnectionProvider(AppRunner.Settings.FileList.Count);
            ConnectionHelper.Instance.SetCurrentConnection(connectionProvider, false);
            StartConnection();
        }
        /// <summary>
        /// Connect to Backup Target
        /// </summary>
        public override void StartConnection()
        {
            // One Commvault target is added per selected file path, in list order.
            foreach (FileSelectionAttributeModel item in AppRunner.Settings.FileList)
            {
                _targetManager.AddCommvaultTarget(item.FilePath);
            }
        }

        /// <summary>
        /// Builds the options handed to DpsDecommissioningController; the KB link is the support
        /// site CollectionTypeHelper returns for CollectionType.Commvault.
        /// </summary>
        private DpsDecomisioningOptions getDpsDecomisioningOptions()
        {
            return new DpsDecomisioningOptions()
            {
                KBArticleLink = CollectionTypeInstance.GetSupportSite(this.AssetType)
            };
        }


    }
    
    /// <summary>
    /// Step controller for the decommissioning panel: it builds the service from the given options
    /// and binds the panel to the service's view model.
    /// </summary>
    public class DpsDecommissioningController : LinkedListBaseController<Controls.Windows.Collectors._DpsDecommissioning, Services.Windows.Collectors.Shared.DpsDecommissioningService>
    {
        /// <summary>
        /// Controller Constructor
        /// </summary>
        /// <param name="dpsDecomisioningOptions">Decommissioning options</param>
        public DpsDecommissioningController(Models.Options.DpsDecomisioningOptions dpsDecomisioningOptions) : base(new Controls.Windows.Collectors._DpsDecommissioning())
        {
            // The service must exist before the next line reads its view model.
            _service = new Services.Windows.Collectors.Shared.DpsDecommissioningService(dpsDecomisioningOptions);
            _panel.DataContext = _service.GetViewModel();
        }
    }


}
