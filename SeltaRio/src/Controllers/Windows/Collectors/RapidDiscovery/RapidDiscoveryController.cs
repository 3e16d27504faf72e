/*
 * Builds the rapid discovery flow directly on AssetTypeBase, with its own state manager instead of
 * the one used by the other collectors. InitializeStepControllers stores this class's collection
 * type in state, creates the warning, upload-options and server-select steps and adds their
 * panels. StepChainOfResponsibility then activates the warning step and links the steps as
 * warning, then upload options, then server selection. On application exit, the user is asked to
 * save the server configuration, but only while the server-select panel is visible.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Utility;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.RapidDiscovery;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Attributes;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.RapidDiscovery
{
    [AssetType(CollectionType.Discovery, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class RapidDiscoveryController : AssetTypeBase
    {
        public override CollectionType AssetType => CollectionType.Discovery;

        /// <summary>
        /// The flow scans from its own server-select step (through the collection session), so
        /// there is no native target to start here.
        /// </summary>
        public override void StartConnection()
        {
        }

        /// <summary>
        /// This state manager is private to this flow and is handed to the upload-options and
        /// server-select steps, so the two steps share values such as "CollectionType".
        /// </summary>
        private readonly StateManager _stateManager = new StateManager();

        RapidDiscoveryWarningController _warningController;

        UploadOptionsController _uploadOptionsController;

        RapidDiscoveryServerSelectController _serverSelectController;

        public RapidDiscoveryController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        public override void OnApplicationExit()
        {
            // The prompt depends on panel visibility, so leaving the app from the warning or
            // upload step asks nothing.
            if (_serverSelectController.Panel.Visibility == System.Windows.Visibility.Visible)
            {
                _serverSelectController.PromptForSaveConfig();
            }
        }

        protected override void InitializeStepControllers()
        {
            // Only AssetType attributes are requested, so the first one returned is this class's.
            var attributes = GetType().GetCustomAttributes(typeof(AssetTypeAttribute), true);

            _stateManager.Add("CollectionType", ((AssetTypeAttribute)attributes[0]).AssetType);

            _warningController = new RapidDiscoveryWarningController();

            _uploadOptionsController = new UploadOptionsController(_stateManager);

            _serverSelectController = new RapidDiscoveryServerSelectController(_stateManager);

            // Panels are added in step order: warning, upload options, then server selection.
            AddPanel(_warningController.Panel);
            AddPanel(_uploadOptionsController.Panel);
            AddPanel(_serverSelectController.Panel);
        }

        protected override void StepChainOfResponsibility()
        {
            // The warning step is made active before the links are set, so the chain starts at the
            // warning and moves on to upload options and then server selection.
            _warningController.SetStepActive(false);
            _warningController.SetChainLinks(_uploadOptionsController);
            _uploadOptionsController.SetChainLinks(_serverSelectController);
        }
    }
}
