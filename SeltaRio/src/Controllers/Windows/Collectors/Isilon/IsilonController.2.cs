/*
 * Registers Isilon as a collection type in the storage category. Its one custom step is a
 * connection controller that shares the base's state manager and gets a trace labelled with this
 * class name.
 */
using System.Collections.Generic;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Isilon
{
    [AssetType(CollectionType.Isilon, CollectionCategory.Storage)]
    public sealed class IsilonController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Isilon;
        /// <summary>
        /// As a field initializer, this runs before the base constructor, so the trace is set even
        /// if SetCustomControllers is called during base construction.
        /// </summary>
        private readonly ITrace _trace = new ContextLogger(AppRunner.Trace, nameof(IsilonController));

        public IsilonController(CollectorProcessController controller)
            : base(controller)
        {
            // Checked only after base(controller) has already received the argument.
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new IsilonConnectionController(_stateManager, _trace)
            };
        }
    }
}
