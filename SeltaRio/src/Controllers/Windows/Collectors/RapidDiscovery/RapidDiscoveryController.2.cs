/*
 * Assembles the rapid discovery flow directly on AssetTypeBase, with its own state manager instead
 * of one inherited from BaseController. InitializeStepControllers records the collection type and
 * builds three steps: warning, upload options and server selection. It adds their panels in that
 * order. StepChainOfResponsibility then activates the warning step and links warning to upload
 * options, and upload options to server selection. On application exit, the server selection step
 * may prompt to save its configuration.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.RapidDiscovery;
using SeltaRio.Utility;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.RapidDiscovery
{
    /// <summary>
    ///  Main association of RapidDiscovery. 
    /// </summary>
    [AssetType(CollectionType.Discovery, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class RapidDiscoveryController : AssetTypeBase
    {
        private RapidDiscoveryWarningController _warningController;
        private UploadOptionsController _uploadOptionsController;
        private RapidDiscoveryServerSelectController _serverSelectController;

        public override CollectionType AssetType
        {
            get { return CollectionType.Discovery; }
        }

        /// <summary>
        /// State manager used that all direct child controls in there will take access of it.
        /// </summary>
        private readonly StateManager _stateManager = new StateManager();

        public RapidDiscoveryController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Prompts only while the server selection panel is visible, that is, after the user has
        /// reached that step. It needs InitializeStepControllers to have run first, since that is
        /// where _serverSelectController is set.
        /// </summary>
        public override void OnApplicationExit()
        {
            if (_serverSelectController.Panel.Visibility == System.Windows.Visibility.Visible)
            {
                _serverSelectController.PromptForSaveConfig();
            }
        }

        protected override void InitializeStepControllers()
        {
            // Only AssetType attributes are requested, so attributes[0] is the AssetTypeAttribute.
            var attributes = GetType().GetCustomAttributes(typeof(AssetTypeAttribute), true);
            // Stores CollectionType.Discovery, taken from the class attribute, under
            // "CollectionType" for the steps that share this state manager.
            _stateManager.Add("CollectionType", ((AssetTypeAttribute)attributes[0]).AssetType);
            
            // The warning step takes no state manager; only upload options and server selection
            // share it.
            _warningController = new RapidDiscoveryWarningController();
            _uploadOptionsController = new UploadOptionsController(_stateManager);
            _serverSelectController = new RapidDiscoveryServerSelectController(_stateManager);

            AddPanel(_warningController.Panel);
            AddPanel(_uploadOptionsController.Panel);
            AddPanel(_serverSelectController.Panel);
        }

        protected override void StepChainOfResponsibility()
        {
            // The warning step is made active before the links are set, so the flow starts at the
            // warning step.
            _warningController.SetStepActive();
            _warningController.SetChainLinks(_uploadOptionsController, null);
            _uploadOptionsController.SetChainLinks(_serverSelectController, null);
        }

    }
}
