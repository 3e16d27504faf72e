/*
 * Registers the Unity storage collector with extra attribute arguments. Its single custom step is
 * a Unity cluster selection controller, built with the state manager, a new logger named after
 * this class, and an SslVerificationService constructed with false.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Storage.Unity;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.Unity
{
    [AssetType(CollectionType.Unity, CollectionCategory.Storage, AssetTypeDisplayMode.None, false, "12_2023_44008_Unity_Capacity_Performance_Enhancement_Frontend")]
    [ExcludeFromCodeCoverage]
    public sealed class UnityController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Unity;

        public UnityController(CollectorProcessController controller) : base(controller)
        {
            // Runs only after the base constructor has already received the argument.
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Unlike the other collectors, no logger field is kept here: a new ContextLogger and
        /// verification service are created on each call together with the controller.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new UnityClusterSelectionController(_stateManager, new GartaTro.Collector.Common.Trace.ContextLogger(AppRunner.Trace, nameof(UnityController)), new GartaTro.Collector.Common.Http.SslVerificationService(false))
            };
        }
    }
}
