/*
 * Registers CohesityController for CollectionType.Cohesity in the DataProtection category and
 * gives the base flow one custom step, a CohesityConnectionController that shares the base class's
 * state manager and this class's tracer.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Cohesity
{
    [AssetType(CollectionType.Cohesity, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class CohesityController : BaseController
    {
        #region Public Methods
        public override CollectionType AssetType => CollectionType.Cohesity;

        #endregion

        #region Variables

        /// <summary>
        /// Field initializers run before the base constructor, so this tracer is already assigned
        /// if base-class code calls SetCustomControllers during construction.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(CohesityController));

        #endregion

        #region Constructors

        public CohesityController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        #endregion

        #region Protect Methods
        /// <summary>
        /// There is no RunFlow or StepChainOfResponsibility override here, so linking this single
        /// step is left to BaseController.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>()
            {
                new CohesityConnectionController(_stateManager, _tracer)
            };
        }
        #endregion
    }
}
