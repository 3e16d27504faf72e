/*
 * Registers the NetBackup2 data protection collector through its AssetType attribute and gives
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

namespace SeltaRio.Controllers.Windows.Collectors.NetBackup2
{
    /// <summary>
    ///  Controller for the NetBackup2 asset type. Custom controllers are added here.
    /// </summary>
    [AssetType(CollectionType.NetBackup_2, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class NetBackup2Controller : BaseController
    {
        /// <summary>
        /// Returns the same value the class attribute declares, CollectionType.NetBackup_2.
        /// </summary>
        public override CollectionType AssetType
        {
            get { return CollectionType.NetBackup_2; }
        }

        /// <summary>
        /// Trace wrapper tagged with this controller's name. Its only use here is the connection
        /// step, whose constructor just null-checks it.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "NetBackup2Controller");

        public NetBackup2Controller(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController> { new NetBackup2ConnectionController(_stateManager, _tracer) };
        }
    }
}
