/*
 * Builds the Networker3 collection flow as a single connection step. The step shares the base
 * state manager and gets a tracer scoped to this class and an SSL verification service created
 * here.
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

namespace SeltaRio.Controllers.Windows.Collectors.Networker3
{
    [AssetType(CollectionType.Networker_3, CollectionCategory.DataProtection, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class Networker3Controller : BaseController
    {
        public override CollectionType AssetType => CollectionType.Networker_3;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(Networker3Controller));
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);

        public Networker3Controller(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            // The connection controller is created anew on each call and is not kept by this
            // class.
            return new List<CustomLinkedListController>
            {
                new Networker3ConnectionController(_stateManager, _tracer, _sslVerificationService)
            };
        }
    }
}
