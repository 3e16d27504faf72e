/*
 * Defines the Veeam data-protection asset type. It builds the wizard's step panels, chains them,
 * and at collection time adds one Veeam target per selected file. A feature toggle is checked in
 * InitializeStepControllers and its stored result is used again in StepChainOfResponsibility. When
 * it is on, the whole flow is replaced by a single decommissioning panel linking to the support
 * site. The regular flow begins at file selection, passes the livestream option, forks into
 * project name or backup, and ends at the run-progress step.
 */
using System.Diagnostics.CodeAnalysis;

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
    [AssetType(CollectionType.Veeam, CollectionCategory.DataProtection)]
    [ExcludeFromCodeCoverage]
    public sealed class VeeamController : AssetTypeBase
    {
        private readonly string DPS_DECOMISSION_VEEAM_TOGGLE = "02_2024_53648_DPS_DECOMISSION_VEEAM";
        private bool _isVeeamDecommissioningtoggled;
        private DpsDecommissioningController _dpsDecommissioningController;
        private FileSelectionController _fileSelectionController;
        private LivestreamOptionStepController _livestreamOptionStepController;
        private ProjectNameController _projectNameController;
        private BackupCollectionController _backupCollectionController;
        private CollectorRunProgressController _collectorRunProgressController;
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        public override CollectionType AssetType => CollectionType.Veeam;

        public VeeamController(CollectorProcessController controller)
            : base(controller)
        {
        }

        protected override void InitializeStepControllers()
        {
            // The toggle result is kept in a field so StepChainOfResponsibility follows the same
            // branch as the panels built here.
            _isVeeamDecommissioningtoggled = AppRunner.IsFeatureToggleEnabled(DPS_DECOMISSION_VEEAM_TOGGLE);
            if (_isVeeamDecommissioningtoggled)
            {
                var decomisioningOptions = getDpsDecomisioningOptions();
                _dpsDecommissioningController = new DpsDecommissioningController(decomisioningOptions);
                AddPanel(_dpsDecommissioningController.Panel);
                // Returning early means none of the regular step controllers exist in this mode,
                // so the chain must not link them.
                return;
            }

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

            SetSteps(_backupCollectionController, _projectNameController);

        }

        protected override void StepChainOfResponsibility()
        {
            if (_isVeeamDecommissioningtoggled)
            {
                _dpsDecommissioningController.SetStepActive(false);
                return;
            }
            // File selection is the entry point and leads straight to the livestream option step.
            _fileSelectionController.SetChainLinks(_livestreamOptionStepController);
            _fileSelectionController.SetStepActive(false);

            // From the livestream option the chain forks into project name or backup, and both end
            // at the run-progress step.
            _livestreamOptionStepController.SetChainLinks(_projectNameController, _backupCollectionController);
            _projectNameController.SetChainLinks(_collectorRunProgressController);
            _backupCollectionController.SetChainLinks(_collectorRunProgressController);
        }

        /// <summary>
        /// Each selected file counts as one connection, so three files give a count of three;
        /// FileList must be set before this runs.
        /// </summary>
        public override void BeginCollection()
        {
            //Update FileConnection object with number of files selected.
            FileConnectionProvider fileAttributes = new FileConnectionProvider(AppRunner.Settings.FileList.Count);

            //Pass connection object to assigner to generate array of Connections
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentConnection(fileAttributes, false);

            // Targets are added only after the connection helper has been given the connection
            // count.
            StartConnection();
        }

        public override void StartConnection()
        {
            // Every selected file becomes its own target, unlike the TSM flow where files are
            // grouped per folder.
            foreach (var file in AppRunner.Settings.FileList)
                _targetManager.AddVeeamTarget(file.FilePath);
        }
        private DpsDecomisioningOptions getDpsDecomisioningOptions()
        {
            return new DpsDecomisioningOptions
            {
                KBArticleLink = CollectionTypeInstance.GetSupportSite(AssetType),
            };
        }
    }
}
