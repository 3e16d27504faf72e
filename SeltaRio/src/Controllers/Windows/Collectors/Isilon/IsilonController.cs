/*
 * Registers the Isilon collector as a storage asset type whose wizard adds one custom step, the
 * connection page, to what BaseController provides. The trace and SSL verification service created
 * here are passed into that step along with the inherited state manager.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Collections.Generic;

namespace SeltaRio.Controllers.Windows.Collectors.Isilon
{
    [AssetType(CollectionType.Isilon, CollectionCategory.Storage)]
    public sealed class IsilonController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Isilon;
        private readonly ITrace _trace = new ContextLogger(AppRunner.Trace, nameof(IsilonController));
        private readonly ISslVerificationService _sslVerificationService = new GartaTro.Collector.Common.Http.SslVerificationService(false);

        public IsilonController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            // A new list and a new connection controller are built on every call; the state
            // manager comes from the base class.
            var controllers = new List<CustomLinkedListController>
            {
                new IsilonConnectionController(_stateManager, _trace, _sslVerificationService),
            };
            return controllers;
        }

    }
}
