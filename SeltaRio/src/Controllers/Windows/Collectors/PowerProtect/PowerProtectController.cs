/*
 * Builds the PowerProtect data-protection flow as a single connection step. The step shares the
 * base state manager and gets a tracer scoped to this class and an SSL verification service
 * created here.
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

namespace SeltaRio.Controllers.Windows.Collectors.PowerProtect
{
    [AssetType(CollectionType.PowerProtect, CollectionCategory.DataProtection, AssetTypeDisplayMode.None)]
    [ExcludeFromCodeCoverage]
    public sealed class PowerProtectController : BaseController
    {
        public override CollectionType AssetType => CollectionType.PowerProtect;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(PowerProtectController));
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);
        
        public PowerProtectController(CollectorProcessController controller) : base(controller) { Enforce.NotNull(controller, nameof(controller)); }
        
        /// <summary>
        /// The list holds one freshly created connection controller, which this class keeps no
        /// reference to.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>()
            {
                new PowerProtectConnectionController(_stateManager, _tracer, _sslVerificationService),
            };
        }
    }
}
