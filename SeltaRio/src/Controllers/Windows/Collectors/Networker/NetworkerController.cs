/*
 * Builds NetworkerController's flow, shaped by a feature toggle that is queried in both
 * SetCustomControllers and StepChainOfResponsibility. With the toggle off, a collection method
 * step branches to the API connection page or to file validation. File validation branches to
 * folder selection and then connection, or to file selection, and all branches end at upload
 * options. With the toggle on, only the API connection page is created, SetStepActive(false) is
 * called on it, and it still links to upload options. Unlike NetbackupController, this class calls
 * RunFlow in both cases.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Networker3;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Networker
{
    [AssetType(CollectionType.Networker, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class NetworkerController : BaseController
    {

        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(NetworkerController));


        #region Component Controllers
        private FolderSelectionControllerV2 _folderSelectionController;
        private FileSelectionControllerV2 _fileSelectionController;
        private FileValidationOsTypeControllerV2 _fileValidationOsTypeController;
        private NetworkerConnectionController _networkerController;
        private CollectionMethodSelectionController _collectionMethodSelectionController;
        private Networker3ConnectionController _networkerControllerApi;

        #endregion

        #region Public Properties
        public override CollectionType AssetType => CollectionType.Networker;
        #endregion

        #region Constructors
        public NetworkerController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        #endregion

        #region Protect Methods
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            List<CustomLinkedListController> customLinkedListControllers = new List<CustomLinkedListController>();

            // The toggle is read again in StepChainOfResponsibility rather than cached, so both
            // reads must agree. While the toggle is on, the five file-path fields stay null.
            if (!AppRunner.IsFeatureToggleEnabled("02_2024_53686_DPS_DECOMISSION_NETWORKER"))
            {
                _folderSelectionController = new FolderSelectionControllerV2(_stateManager, CollectionType.Networker, false);
                _fileSelectionController = new FileSelectionControllerV2(_stateManager);
                _fileValidationOsTypeController = new FileValidationOsTypeControllerV2(_stateManager);
                _networkerController = new NetworkerConnectionController(_stateManager, _tracer);
                _collectionMethodSelectionController = new CollectionMethodSelectionController(_stateManager);

                customLinkedListControllers.Add(_folderSelectionController);
                customLinkedListControllers.Add(_fileSelectionController);
                customLinkedListControllers.Add(_fileValidationOsTypeController);
                customLinkedListControllers.Add(_networkerController);
                customLinkedListControllers.Add(_collectionMethodSelectionController);
            }
            // Built and added in both toggle states, so the returned list always ends with this
            // controller; with the toggle on it is the only item.
            _networkerControllerApi = new Networker3ConnectionController(_stateManager, _tracer, new SslVerificationService(false));
            customLinkedListControllers.Add(_networkerControllerApi);

            return customLinkedListControllers;
        }

        protected override void StepChainOfResponsibility()
        {
            // This branch uses the five controllers that exist only if the toggle was off when
            // SetCustomControllers ran.
            if (!AppRunner.IsFeatureToggleEnabled("02_2024_53686_DPS_DECOMISSION_NETWORKER"))
            {
                // The first candidate is the API connection page, the second the file validation
                // step.
                _collectionMethodSelectionController.SetChainLinks(_networkerControllerApi, _fileValidationOsTypeController);
                _collectionMethodSelectionController.SetStepActive(false);
                _fileValidationOsTypeController.SetChainLinks(_folderSelectionController, _fileSelectionController);
                _folderSelectionController.SetChainLinks(_networkerController);
                _networkerController.SetChainLinks(_uploadOptionsController);
                _fileSelectionController.SetChainLinks(_uploadOptionsController);
            }
            else
            {
                _networkerControllerApi.SetStepActive(false);
            }
            // Runs in both toggle states, so the API page always leads to upload options.
            _networkerControllerApi.SetChainLinks(_uploadOptionsController);
            RunFlow();
        }
        #endregion
    }
}
