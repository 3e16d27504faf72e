/*
 * Builds the NetBackup2 collection flow as a single connection step. The step shares the base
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

namespace SeltaRio.Controllers.Windows.Collectors.NetBackup2
{
    [AssetType(CollectionType.NetBackup_2, CollectionCategory.DataProtection, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class NetBackup2Controller : BaseController
    {
        public override CollectionType AssetType => CollectionType.NetBackup_2;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(NetBackup2Controller));

        public NetBackup2Controller(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        /// <summary>
        /// A new connection controller is created on each call, so the controller keeps no
        /// reference to it.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new NetBackup2ConnectionController(_stateManager, _tracer)
            };
        }
    }
}
