/*
 * Assembles the Pure storage collection flow from a version-selection step and a connection step
 * that share one state manager, one tracer and one SSL verification service. Construct stores the
 * base collector layout in state, where the connection step later reads it. A feature toggle
 * decides whether the flow starts at version selection, linked to connection, or goes straight to
 * connection. On application exit, the connection step is disposed, which disposes its service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Pure
{
    [AssetType(CollectionType.PureNew, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class PureController : BaseController, IDisposable
    {
        public override CollectionType AssetType => CollectionType.PureNew;

        /// <summary>
        /// The tracer is scoped with this class name, and the same instance is handed to the
        /// connection step.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(PureController));
        private PureVersionSelectionController _pureVersionSelectionController;
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);
        private PureConnectionController _pureConnectionController;

        public PureController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        protected override void Construct()
        {
            // PureConnectionController.OnActive reads "BaseLayout" to show an extra header button,
            // so this entry must be in state before that step activates.
            _stateManager.Add("BaseLayout", _controller.BaseCollectorLayout);
        }

        /// <summary>
        /// Both controllers are kept in fields because StepChainOfResponsibility links and
        /// activates them later.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            _pureVersionSelectionController = new PureVersionSelectionController(_stateManager);
            _pureConnectionController = new PureConnectionController(_stateManager, _tracer, _sslVerificationService);

            return new List<CustomLinkedListController>
            {
                _pureVersionSelectionController,
                _pureConnectionController
            };
        }

        protected override void StepChainOfResponsibility()
        {
            // With the toggle on, version selection is activated first and chained to connection.
            // With it off, the version step is never activated and connection becomes the first
            // step.
            if (AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2"))
            {
                _pureVersionSelectionController.SetChainLinks(_pureConnectionController);
                _pureVersionSelectionController.SetStepActive(false);
            }
            else
            {
                _pureConnectionController.SetStepActive(false);
            }
            
            // RunFlow is called only after a first step has been made active.
            RunFlow();
        }

        public override void OnApplicationExit()
        {
            Dispose();
        }

        public void Dispose()
        {
            _pureConnectionController?.Dispose();
        }
    }
}
