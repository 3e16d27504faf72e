/*
 * Builds the NetApp collection flow as a connection step followed by a generic warning step for
 * NetAppNew. The connection step shares the base state manager, a tracer scoped to this class and
 * an SSL verification service. The base class's upload-options step is its secondary link.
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

namespace SeltaRio.Controllers.Windows.Collectors.Netapp
{
    [AssetType(CollectionType.NetAppNew, CollectionCategory.Storage, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class NetappController : BaseController
    {
        public override CollectionType AssetType => CollectionType.NetAppNew;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(NetappController));
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);
        
        public NetappController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            var connectionController = new NetappConnectionController(_stateManager, _tracer, _sslVerificationService);

            var genericWarningController = new GenericWarningController(CollectionType.NetAppNew);

            // The upload-options controller comes from the base class and must exist before this
            // method runs, or the secondary link would be null.
            return new List<CustomLinkedListController>
            {
                connectionController,
                genericWarningController
            };
        }

        /// <summary>
        /// The connection step skips the warning (its secondary link) straight to upload options;
        /// that step only exists once the custom steps are built, so the link is made here.
        /// </summary>
        protected override void RunFlow()
        {
            _customControllers[0].SetChainLinks(_customControllers[1], _uploadOptionsController);
            base.RunFlow();
        }
    }
}
