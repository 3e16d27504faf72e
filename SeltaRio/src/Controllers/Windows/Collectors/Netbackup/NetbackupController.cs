/*
 * Builds NetbackupController's flow, which takes one of two shapes depending on a feature toggle
 * read in SetCustomControllers. With the toggle on, a DpsDecommissioningController panel carrying
 * a support-site link is added. StepChainOfResponsibility then only calls SetStepActive(false) on
 * it and returns, without linking steps or calling RunFlow. With the toggle off, a collection
 * method step branches to the API connection page or to file validation. File validation branches
 * to folder selection and then connection, or to file selection, and every branch ends at upload
 * options. The toggle result is kept in a field, so SetCustomControllers must run before
 * StepChainOfResponsibility.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.NetBackup2;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Netbackup
{
    [AssetType(CollectionType.Netbackup, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class NetbackupController : BaseController
    {
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(NetbackupController));


        #region Singleton Instances
        /// <summary>
        /// Set in SetCustomControllers and read in StepChainOfResponsibility; it stays false until
        /// SetCustomControllers has run.
        /// </summary>
        private bool _isDpsDecommissioningtoggled;
        private const string DPS_DECOMISSION_NETBACKUP_TOGGLE = "02_2024_52926_DPS_DECOMISSION_NETBACKUP";

        /// <summary>
        /// Resolved on every access through SingeltonBase&lt;CollectionTypeHelper&gt;.Instance.
        /// </summary>
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;
        #endregion

        #region DPS Decommissioinng Controller
        private DpsDecommissioningController _dpsDecommissioningController;
        #endregion
        #region Component Controllers
        private FolderSelectionControllerV2 _folderSelectionController;
        private FileSelectionControllerV2 _fileSelectionController;
        private FileValidationOsTypeControllerV2 _fileValidationOsTypeController;
        private NetbackupConnectionController _netbackupController;
        private CollectionMethodSelectionController _collectionMethodSelectionController;
        private NetBackup2ConnectionController _netbackupControllerApi;

        #endregion

        #region Public Properties
        public override CollectionType AssetType => CollectionType.Netbackup;
        #endregion

        #region Constructors
        public NetbackupController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }
        #endregion

        #region Protect Methods
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            _isDpsDecommissioningtoggled = AppRunner.IsFeatureToggleEnabled(DPS_DECOMISSION_NETBACKUP_TOGGLE);
            if (_isDpsDecommissioningtoggled)
            {
                var dpsDecomissioningOptions = getDpsDecomisioningOptions();
                _dpsDecommissioningController = new DpsDecommissioningController(dpsDecomissioningOptions);
                // This panel is added directly and is not part of the returned list.
                AddPanel(_dpsDecommissioningController.Panel);
            }

            // These six controllers are built and returned whatever the state of the toggle.
            _folderSelectionController = new FolderSelectionControllerV2(_stateManager, CollectionType.Netbackup, false);
            _fileSelectionController = new FileSelectionControllerV2(_stateManager);
            _fileValidationOsTypeController = new FileValidationOsTypeControllerV2(_stateManager);
            _netbackupController = new NetbackupConnectionController(_stateManager, _tracer);
            
            _collectionMethodSelectionController = new CollectionMethodSelectionController(_stateManager);
            _netbackupControllerApi = new NetBackup2ConnectionController(_stateManager, _tracer);

            // The list holds the same instances kept in the fields, so the links set in
            // StepChainOfResponsibility apply to these objects.
            return new List<CustomLinkedListController>
                {
                    _collectionMethodSelectionController,
                    _fileValidationOsTypeController,
                    _folderSelectionController,
                    _fileSelectionController,
                    _netbackupController,

                    _netbackupControllerApi
                };
        }

        protected override void StepChainOfResponsibility()
        {
            if(_isDpsDecommissioningtoggled)
            {
                _dpsDecommissioningController.SetStepActive(false);
                return;
            }
            // SetChainLinks receives two candidates here: the API connection page first and the
            // file validation step second.
            _collectionMethodSelectionController.SetChainLinks(_netbackupControllerApi, _fileValidationOsTypeController);
            _collectionMethodSelectionController.SetStepActive(false);

            _netbackupControllerApi.SetChainLinks(_uploadOptionsController);

            // Folder selection leads on to the connection page, while file selection goes straight
            // to upload options.
            _fileValidationOsTypeController.SetChainLinks(_folderSelectionController, _fileSelectionController);
            _folderSelectionController.SetChainLinks(_netbackupController);
            
            _netbackupController.SetChainLinks(_uploadOptionsController);

            _fileSelectionController.SetChainLinks(_uploadOptionsController);

            RunFlow();
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// AssetType is CollectionType.Netbackup, so the link is CollectionTypeHelper's support
        /// site for that type.
        /// </summary>
        private DpsDecomisioningOptions getDpsDecomisioningOptions()
        {
            return new DpsDecomisioningOptions()
            {
                KBArticleLink = CollectionTypeInstance.GetSupportSite(AssetType)
            };
        }
        #endregion
    }
}
