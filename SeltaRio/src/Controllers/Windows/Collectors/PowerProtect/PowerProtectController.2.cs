/*
 * Registers the PowerProtect data protection collector through its AssetType attribute and gives
 * BaseController its custom steps. SetCustomControllers returns a single connection step, built
 * from the inherited state manager and this class's tracer, so that step works on the same state
 * as the rest of the flow.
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

namespace SeltaRio.Controllers.Windows.Collectors.PowerProtect
{
    /// <summary>
    ///  Controller for the PowerProtect asset type. Custom controllers are added here.
    /// </summary>
    [AssetType(CollectionType.PowerProtect, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class PowerProtectController : BaseController
    {
        /// <summary>
        /// Returns the same value the class attribute declares, CollectionType.PowerProtect.
        /// </summary>
        public override CollectionType AssetType
        {
            get { return CollectionType.PowerProtect; }
        }

        /// <summary>
        /// Trace wrapper tagged with this controller's name. Its only use here is the connection
        /// step, whose constructor just null-checks it.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "PowerProtectController");

        public PowerProtectController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController> {  new PowerProtectConnectionController(_stateManager, _tracer)  };
        }
    }
}
