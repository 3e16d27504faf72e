/*
 * Builds the Nutanix collection flow as a version-selection step followed by a connection step.
 * Both steps share the base state manager; the connection step also gets a tracer scoped to this
 * class and an SSL verification service created here.
 */
using System.Collections.Generic;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Nutanix
{
    [AssetType(CollectionType.Nutanix, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class NutanixController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Nutanix;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(NutanixController));
        private NutanixVersionSelectionController _nutanixVersionSelectionController;
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);
        private NutanixConnectionController _nutanixConnectionController;

        public NutanixController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            // Construction order differs from step order. The returned list puts version selection
            // ahead of connection.
            _nutanixConnectionController = new NutanixConnectionController(_stateManager, _tracer, _sslVerificationService);
            _nutanixVersionSelectionController = new NutanixVersionSelectionController(_stateManager);

            return new List<CustomLinkedListController>
            {
                _nutanixVersionSelectionController,
                _nutanixConnectionController
            };
        }
    }
}
