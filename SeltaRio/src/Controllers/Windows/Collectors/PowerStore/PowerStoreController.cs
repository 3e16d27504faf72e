/*
 * Registers the PowerStore storage collector, whose single custom step is the PowerStore
 * connection controller built with the base class's state manager and a logger named after this
 * class.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.PowerStore;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.PowerStore
{
    [AssetType(CollectionType.PowerStore, CollectionCategory.Storage)]
    [ExcludeFromCodeCoverage]
    public sealed class PowerStoreController : BaseController
    {
        public override CollectionType AssetType => CollectionType.PowerStore;

        /// <summary>
        /// Initialized before the base constructor runs, so it is available to SetCustomControllers
        /// even if the base class calls it during construction.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(PowerStoreController));

        public PowerStoreController(CollectorProcessController controller) : base(controller)
        {
            // The null check comes after the argument has already been passed to the base
            // constructor.
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Each call builds a new list holding one new connection controller.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new PowerStoreConnectionController(_stateManager, _tracer)
            };
        }
    }
}
