/*
 * Registers Hitachi as a storage asset type and supplies the two wizard steps used to collect it.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.Hitachi.New
{
    /// <summary>
    /// Ties the controller to CollectionType.Hitachi in the storage category, with display mode
    /// None and hideForOtherVersions set to false.
    /// </summary>
    [AssetType(
        assetType: CollectionType.Hitachi,
        category: CollectionCategory.Storage,
        mode: AssetTypeDisplayMode.None,
        hideForOtherVersions: false,
        "07_2023_45454_HITACHI_REFACTOR_AND_TGZ_CONFIG_FILE_SUPPORT"
        )]
    [ExcludeFromCodeCoverage]
    public class HitachiController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Hitachi;

        public HitachiController(CollectorProcessController controller) : base(controller) 
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Steps are returned in list order: cluster selection first, then folder selection. Both
        /// receive the base controller's state manager.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>()
            {
                new HitachiClusterSelectionControllerV2(_stateManager),
                new HitachiFolderSelectionController(_stateManager, CollectionType.Hitachi)
            };
        }
    }
}
