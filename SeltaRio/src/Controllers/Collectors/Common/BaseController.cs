/*
 * Abstract base for collector wizards. A derived type supplies one or more custom step
 * controllers, and this class appends a fixed tail of shared steps and chains them all together.
 * InitializeStepControllers stores the collection type from the derived type's AssetTypeAttribute
 * in a shared StateManager, then creates every panel and controller. StepChainOfResponsibility
 * later links the custom controllers in list order, hands the last one to the upload-options step
 * and wires the common tail. Every step controller built here gets the same StateManager, which is
 * how values pass between steps. Panel building has to run before chaining, because the chain uses
 * the controllers it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SeltaRio.Controllers.Base;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;

using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Collectors.Common
{
    public abstract class BaseController : AssetTypeBase
    {
        protected ProjectNameController _projectNameController;
        protected UploadController _projectUploadController;
        protected SaveSIOKitController _projectSaveSIOKitController;
        protected UploadOptionsController _uploadOptionsController;
        protected PackagingController _packagingController;
        protected SuccessController _successController;
        /// <summary>
        /// A second save-kit step, separate from _projectSaveSIOKitController, placed after the
        /// upload step in the common flow.
        /// </summary>
        protected SaveSIOKitController _backingSIOKitController;
        protected GatheringProgressController _gatheringCollectionProgressController;

        /// <summary>
        /// Called once while panels are built; it must yield at least one controller or
        /// ValidateCustomScreens throws.
        /// </summary>
        protected abstract IEnumerable<CustomLinkedListController> SetCustomControllers();

        protected List<CustomLinkedListController> _customControllers = new List<CustomLinkedListController>();
        /// <summary>
        /// Created per wizard and passed to every step controller built here, so all steps read and
        /// write the same state.
        /// </summary>
        protected readonly StateManager _stateManager = new StateManager();

        public BaseController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Only AssetTypeAttribute instances are requested, so the derived type must carry one;
        /// with none, the empty array throws an index error.
        /// </summary>
        protected override void InitializeStepControllers()
        {
            object[] attributes = this.GetType().GetCustomAttributes(typeof(AssetTypeAttribute), true);
            _stateManager.Add(nameof(CollectionType), ((AssetTypeAttribute)attributes[0]).AssetType);

            BuildPanelPallete();
        }

        protected override void StepChainOfResponsibility()
        {
            // The wizard opens on the first custom controller supplied by the derived type.
            _customControllers.First().SetStepActive(false);

            BuildCustomChain();

            RunFlow();
        }

        /// <summary>
        /// Chain together custom controllers.
        /// </summary>
        protected void BuildCustomChain()
        {
            // With a single controller there is nothing to link here; RunFlow still links it to
            // the upload-options step.
            if (_customControllers.Count > 1)
            {
                for (int i = 1; i < _customControllers.Count; ++i)
                {
                    // Each controller's successor is the next one in the list, and its secondary
                    // successor is its own SecondaryController, which may be null. For example,
                    // with A, B and C, A links to B and B links to C; C is linked later by
                    // RunFlow.
                    _customControllers[i - 1].SetChainLinks(_customControllers[i], _customControllers[i - 1].SecondaryController);
                }
            }
        }

        /// <summary>
        /// Virtual so a derived wizard can route its last custom step elsewhere; an override that
        /// still wants the shared tail has to call CommonFlow itself.
        /// </summary>
        protected virtual void RunFlow()
        {
            _customControllers.Last().SetChainLinks(_uploadOptionsController);
            CommonFlow();
        }

        /// <summary>
        /// In the common tail, upload options leads to project name, or to the first save-kit step
        /// as secondary; both of these go on to gathering. Gathering goes to upload or, as
        /// secondary, to packaging. Upload goes to the backing save-kit step, which goes to
        /// packaging or, as secondary, to success, and packaging ends at success.
        /// </summary>
        protected void CommonFlow()
        {
            _uploadOptionsController.SetChainLinks(_projectNameController, _projectSaveSIOKitController);
            _projectNameController.SetChainLinks(_gatheringCollectionProgressController);
            _gatheringCollectionProgressController.SetChainLinks(_projectUploadController, _packagingController);

            _projectUploadController.SetChainLinks(_backingSIOKitController);
            _backingSIOKitController.SetChainLinks(_packagingController, _successController);

            _projectSaveSIOKitController.SetChainLinks(_gatheringCollectionProgressController);
            _packagingController.SetChainLinks(_successController);
        }

        private void BuildPanelPallete()
        {
            // custom screens are abstract
            _customControllers.AddRange(SetCustomControllers());
            // Fails before any panel is added when the derived type supplied no controllers.
            ValidateCustomScreens();

            // add the current process custom screens for panel management
            foreach (var controller in _customControllers)
            {
                AddPanel(controller.Panel);
            }

            // Hook for derived types to add extra panels between the custom and the shared ones;
            // it does nothing here.
            DoPanelAdditions();

            _uploadOptionsController = new UploadOptionsController(_stateManager);
            AddPanel(_uploadOptionsController.Panel);

            _projectNameController = new ProjectNameController(_stateManager);
            AddPanel(_projectNameController.Panel);

            _projectUploadController = new UploadController(_stateManager);
            AddPanel(_projectUploadController.Panel);

            _gatheringCollectionProgressController = new GatheringProgressController(_stateManager);
            AddPanel(_gatheringCollectionProgressController.Panel);

            _projectSaveSIOKitController = new SaveSIOKitController(_stateManager);
            AddPanel(_projectSaveSIOKitController.Panel);

            // A separate instance from the one above, so the two save-kit positions in the chain
            // keep their own panel and view model.
            _backingSIOKitController = new SaveSIOKitController(_stateManager);
            AddPanel(_backingSIOKitController.Panel);

            _packagingController = new PackagingController(_stateManager);
            AddPanel(_packagingController.Panel);

            _successController = new SuccessController(_stateManager);
            AddPanel(_successController.Panel);

            SetSteps(_projectSaveSIOKitController, _uploadOptionsController);
        }

        protected override void DoPanelAdditions()
        {
        }

        /// <summary>
        /// These flows connect through the collector session in their own steps, so there is no
        /// native connection to start.
        /// </summary>
        public override void StartConnection()
        {
        }

        private void ValidateCustomScreens()
        {
            if (_customControllers.Count == 0)
            {
                throw new InvalidOperationException("Must provide at least one custom controller");
            }
        }
    }
}
