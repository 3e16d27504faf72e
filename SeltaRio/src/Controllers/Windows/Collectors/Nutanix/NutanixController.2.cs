/*
 * Registers the Nutanix server collector through its AssetType attribute and gives BaseController
 * its custom steps. SetCustomControllers returns a single connection step, built from the
 * inherited state manager and this class's tracer, so that step works on the same state as the
 * rest of the flow.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Nutanix
{
    /// <summary>
    ///  Controller for the Nutanix asset type. Custom controllers are added here.
    /// </summary>
    [AssetType(CollectionType.Nutanix, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class NutanixController : BaseController
    {
        /// <summary>
        /// Returns the same value the class attribute declares, CollectionType.Nutanix.
        /// </summary>
        public override CollectionType AssetType
        {
            get { return CollectionType.Nutanix; }
        }

        /// <summary>
        /// Trace wrapper tagged with this controller's name. Its only use here is the connection
        /// step, whose constructor just null-checks it.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "NutanixController");

        public NutanixController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController> { new NutanixConnectionController(_stateManager, _tracer) };
        }
    }
}
