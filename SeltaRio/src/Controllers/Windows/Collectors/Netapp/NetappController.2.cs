/*
 * Registers the NetApp storage collector (CollectionType.NetAppNew) and gives BaseController two
 * custom steps: the cluster connection step, then a generic warning step for the same collection
 * type. The connection step shares the inherited state manager with the rest of the flow and gets
 * the inherited upload options controller as its secondary controller.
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

namespace SeltaRio.Controllers.Windows.Collectors.Netapp
{
    /// <summary>
    ///  Controller for the Netapp asset type. Custom controllers are added here.
    /// </summary>
    [AssetType(CollectionType.NetAppNew, CollectionCategory.Storage, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class NetappController : BaseController
    {
        /// <summary>
        /// Returns the same value the class attribute declares, CollectionType.NetAppNew.
        /// </summary>
        public override CollectionType AssetType
        {
            get { return CollectionType.NetAppNew; }
        }

        /// <summary>
        /// Trace wrapper tagged with this controller's name. It goes only to the connection step,
        /// which just null-checks it.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "NetappController");

        public NetappController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            NetappConnectionController netappConnectionController = new NetappConnectionController(_stateManager, _tracer);
            GenericWarningController netappWarningController = new GenericWarningController(CollectionType.NetAppNew);
            // The connection step takes whatever the inherited _uploadOptionsController holds when
            // this method runs.
            netappConnectionController.SecondaryController = _uploadOptionsController;

            // Order matters: the connection step comes first and the warning step second.
            return new List<CustomLinkedListController> { netappConnectionController, netappWarningController };
        }
    }
}
