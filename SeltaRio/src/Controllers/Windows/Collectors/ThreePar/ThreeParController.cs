/*
 * Registers the 3PAR storage collector, whose single custom step is the 3PAR connection controller
 * built with the base class's state manager and a logger named after this class.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.ThreePar;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.ThreePar
{
    [AssetType(CollectionType.ThreePar, CollectionCategory.Storage)]
    [ExcludeFromCodeCoverage]
    public sealed class ThreeParController : BaseController
    {
        /// <summary>
        /// AssetType returns CollectionType.ThreePAR, while the attribute above is given
        /// CollectionType.ThreePar.
        /// </summary>
        public override CollectionType AssetType => CollectionType.ThreePAR;

        /// <summary>
        /// The logger is created before the base constructor runs, because C# field initializers
        /// execute first.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(ThreeParController));

        public ThreeParController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Each call returns a new list with a new connection controller.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new ThreeParConnectionController(_stateManager,_tracer),
            };
        }
    }
}
