/*
 * Registers Azure as a collection type in the server-and-cloud category. Its one custom step is a
 * connection controller that shares the base's state manager and gets a tracer labelled with this
 * class name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Azure
{
    [AssetType(CollectionType.Azure, CollectionCategory.ServerAndCloud)]
    [ExcludeFromCodeCoverage]
    public sealed class AzureController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Azure;
        /// <summary>
        /// Being a field initializer, this runs before the base constructor, so the tracer exists
        /// even if SetCustomControllers is called during base construction.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(AzureController));

        public AzureController(CollectorProcessController controller)
            : base(controller)
        {
            // The check comes after the base constructor has already been given the controller.
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new AzureConnectionController(_stateManager, _tracer)
            };
        }
    }
}
