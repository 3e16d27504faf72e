/*
 * Registers CompellentController for CollectionType.Compellent in the Storage category and builds
 * a two-step flow. The first step is a CompellentConnectionController returned from
 * SetCustomControllers, and the second an ArraySelectionController whose panel is added in
 * DoPanelAdditions. RunFlow lets the connection step lead to either upload options or array
 * selection, sends array selection on to upload options and then hands over to CommonFlow.
 * DoPanelAdditions must have run before RunFlow, because RunFlow reads _arraySelectionController.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Compellent
{
    [AssetType(CollectionType.Compellent, CollectionCategory.Storage, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class CompellentController : BaseController
    {
        #region Possible Controllers
        private ArraySelectionController _arraySelectionController;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(CompellentController));

        #endregion

        #region Public Properties
        public override CollectionType AssetType => CollectionType.Compellent;
        #endregion

        #region Constructors
        public CompellentController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }
        #endregion

        #region Protect Methods
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>()
            {
                new CompellentConnectionController(_stateManager, _tracer)
            };
        }

        protected override void DoPanelAdditions()
        {
            _arraySelectionController = new ArraySelectionController(_stateManager);
            AddPanel(_arraySelectionController.Panel);
        }

        protected override void RunFlow()
        {
            // Last() is the connection controller, because SetCustomControllers returns exactly
            // one item; Last would throw if that list were empty.
            _customControllers.Last().SetChainLinks(_uploadOptionsController, _arraySelectionController);

            _arraySelectionController.SetChainLinks(_uploadOptionsController);

            // CommonFlow is called only after both links are set.
            CommonFlow();
        }
        #endregion
    }

}
