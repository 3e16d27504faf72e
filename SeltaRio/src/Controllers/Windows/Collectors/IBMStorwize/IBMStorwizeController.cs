/*
 * Builds the IBM Storwize collection flow as a single connection step. The step shares the base
 * state manager and gets a tracer scoped to this class.
 */
using System.Collections.Generic;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.IBMStorwize
{
    [AssetType(CollectionType.Storwize, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class IBMStorwizeController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Storwize;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(IBMStorwizeController));

        public IBMStorwizeController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        /// <summary>
        /// A fresh connection controller is returned on each call and is not kept by this class.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new IBMStorwizeConnectionController(_stateManager, _tracer)
            };
        }
    }
}
