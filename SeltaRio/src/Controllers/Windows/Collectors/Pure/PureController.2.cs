/*
 * Registers the Pure storage collector (PureNew) and builds its two steps, version selection and
 * connection, which share the inherited state manager. Construct stores the collector layout in
 * that state manager under "BaseLayout", where the connection step looks for it.
 * StepChainOfResponsibility depends on the fields that SetCustomControllers sets. A feature toggle
 * decides whether the flow starts at version selection or goes straight to connection.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Pure
{
    /// <summary>
    ///  Controller for the Pure storage asset type. Custom controllers are added here.
    /// </summary>
    [AssetType(CollectionType.PureNew, CollectionCategory.Storage, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class PureController : BaseController
    {
        /// <summary>
        /// Both stay null until SetCustomControllers runs, and StepChainOfResponsibility
        /// dereferences them.
        /// </summary>
        private PureVersionSelectionController _pureVersionSelectionController;
        private PureConnectionController _pureConnectionController;

        public override CollectionType AssetType
        {
            get { return CollectionType.PureNew; }
        }

        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "PureController");

        public PureController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override void Construct()
        {
            // Makes the process controller's layout reachable from child steps through the shared
            // state manager.
            _stateManager.Add<BaseCollectorLayout>("BaseLayout", _controller.BaseCollectorLayout);
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            _pureVersionSelectionController = new PureVersionSelectionController(_stateManager);
            _pureConnectionController = new PureConnectionController(_stateManager, _tracer);
            return new List<CustomLinkedListController> { _pureVersionSelectionController, _pureConnectionController };
        }

        protected override void StepChainOfResponsibility()
        {
            if (AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2"))
            {
                // With the toggle on, version selection leads to connection and becomes the first
                // active step.
                _pureVersionSelectionController.SetChainLinks(_pureConnectionController, null);
                _pureVersionSelectionController.SetStepActive();
            }
            else
            {
                // With the toggle off, version selection is never linked or activated, so the flow
                // starts at connection.
                _pureConnectionController.SetStepActive();
            }

            // In either branch, the flow runs only after the first step has been made active.
            base.RunFlow();
        }
    }
}
