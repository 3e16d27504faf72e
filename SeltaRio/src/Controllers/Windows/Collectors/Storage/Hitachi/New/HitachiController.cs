/*
 * Marks a storage asset type with an attribute and builds its wizard steps. The controller
 * supplies two custom steps, cluster selection and then folder selection, and both share the
 * base's state manager. The folder selection step creates its service and binds the service's view
 * model to its panel. Each time the step becomes active, it rewrites the header and first
 * paragraph text according to whether performance collection is switched on.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.Hitachi.New;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.Hitachi.New
{
    [AssetType(CollectionType.Hitachi, CollectionCategory.Storage, AssetTypeDisplayMode.None, false, "07_2023_45454_HITACHI_REFACTOR_AND_TGZ_CONFIG_FILE_SUPPORT")] //Hitachi Storage Array
    [ExcludeFromCodeCoverage]
    public class HitachiController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Hitachi;

        public HitachiController(CollectorProcessController controller)
            : base(controller)
        {
            // The check runs only after the base constructor has already received the controller,
            // so it cannot stop the base from seeing a null.
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// The steps are returned in list order: cluster selection first, then folder selection.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            var customControllers = new List<CustomLinkedListController>();

            // Both steps are given the same _stateManager instance held by the base controller.
            var clusterSelectionControllerV2 = new HitachiClusterSelectionControllerV2(_stateManager);
            customControllers.Add(clusterSelectionControllerV2);

        var folderSelectionController = new HitachiFolderSelectionController(_stateManager, Utility.Enums.CollectionType.Hitachi);
            customControllers.Add(folderSelectionController);

            return customControllers;
        }
    }

    public class HitachiFolderSelectionController : CustomLinkedListController
    {
        private HitachiFolderSelectionService _service;

        public HitachiFolderSelectionController(IStateManager stateManager, CollectionType type) : base(new _FolderSelection())
        {
            // The service is given this step and the state manager, and its view model is bound to
            // the panel before any activation reads it back.
            _service = new HitachiFolderSelectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        /// <summary>
        /// Header and paragraph text depend on the performance setting at the moment the step
        /// becomes active, so they are refreshed on every activation instead of once in the
        /// constructor.
        /// </summary>
        protected override void OnActive()
        {
            // The cast requires GetViewModel to have returned a FolderSelectionViewModel; any
            // other type throws InvalidCastException here.
            var viewModel = (FolderSelectionViewModel)_panel.DataContext;
            if (AppRunner.Settings.WithPerformanceCollection)
            {
                viewModel.ConfPerfHeaderText.Value = GetString(StringIndex.HitachiFolderSelection_ConfPerfHeaderText);
                viewModel.ParagraphOneZipCsvText.Value = GetString(StringIndex.HitachiFolderSelection_ParagraphOneConfPerfText);
                // Returning here keeps the configuration-only texts below from overwriting the
                // performance texts.
                return;
            }
            viewModel.ConfPerfHeaderText.Value = GetString(StringIndex.HitachiFolderSelection_ConfHeaderText);
            viewModel.ParagraphOneZipCsvText.Value = GetString(StringIndex.HitachiFolderSelection_ParagraphOneConfText);
        }

        public override void SetStepInactive()
        {
            base.SetStepInactive();
        }
    }
}
