/*
 * Registers RubrikController for CollectionType.Rubrik in the DataProtection category with display
 * mode LimitedPreview, where the other controllers here use None. It gives the base flow a single
 * RubrikConnectionController that shares the base state manager and this class's tracer.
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

namespace SeltaRio.Controllers.Windows.Collectors.Rubrik
{
    [AssetType(CollectionType.Rubrik, CollectionCategory.DataProtection, AssetTypeDisplayMode.LimitedPreview, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class RubrikController : BaseController
    {
        #region Public Methods
        public override CollectionType AssetType => CollectionType.Rubrik;

        #endregion

        #region Variables

        /// <summary>
        /// Assigned by a field initializer, which runs before the base constructor, so it is set
        /// before any base-class call into SetCustomControllers.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(RubrikController));

        #endregion

        #region Constructors

        public RubrikController(CollectorProcessController controller) : base(controller)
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
                new RubrikConnectionController(_stateManager, _tracer)
            };
        }
        #endregion
    }
}
