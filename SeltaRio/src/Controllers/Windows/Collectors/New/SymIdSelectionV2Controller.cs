/*
 * Runs the wizard step where the user picks a SymId for VMAX or PowerMax collection. The
 * constructor builds the service and binds its view model to the panel. Each time the step becomes
 * active, it rewrites the first paragraph for the asset type held in shared state. It also puts
 * the earlier SymId choice back into an empty list, so stepping back to this step keeps what the
 * user picked.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.New;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Common;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class SymIdSelectionV2Controller : CustomLinkedListController
    {
        private readonly SymIdSelectionServiceV2 _service;
        /// <summary>
        /// Hides the base panel with the concrete control type, so that txbParagraphOne can be
        /// passed by reference to AddHyperlinkText.
        /// </summary>
        public new _SymIdSelectionControlV2 Panel;
        private readonly StateManager _stateManager;

        public SymIdSelectionV2Controller(_SymIdSelectionControlV2 _SymIdSelectionControlV2, StateManager stateManager,
            CollectorProcessController _controller) : base(_SymIdSelectionControlV2)
        {
            _stateManager = stateManager;
            Panel = _SymIdSelectionControlV2;
            _service = new SymIdSelectionServiceV2(this, _stateManager);
            _panel.DataContext = _service.GetViewModel(_controller);
        }

        protected override void OnActive()
        {
            var selectedAssetType = _stateManager.Get<CollectionType>("SelectedAssetType");
            var vm = (SymIdSelectionViewModel)_panel.DataContext;
            // The paragraph is rebuilt on every activation because the asset type in state can
            // change between visits.
            _panel.AddHyperlinkText(ref Panel.txbParagraphOne, GetAssetDescription(selectedAssetType));
            var previousSelectedSymId = _stateManager.Get<Models.ViewModels.Entities.VMAXFileValidationResultViewModel>("SelectedSymId");
            // An empty list means the step is being shown again without a fresh load, so the entry
            // saved under "SelectedSymId" is added back and its text is selected.
            if (vm.SymIdList.IsNullOrEmpty())
            {
                vm.SymIdList.Add(previousSelectedSymId);
                vm.SelectedSymID = previousSelectedSymId.SymId.Text;
            }
        }

        /// <summary>
        /// Fills the shared SelectSystemAssets template with a type-specific string. VMAX_1_2 and
        /// VMAX_3 get their own descriptions, and every other value falls back to the PMax prefix.
        /// </summary>
        private string GetAssetDescription(CollectionType selectedAssetType)
        {
            if (selectedAssetType == CollectionType.VMAX_1_2) return string.Format(GetString(StringIndex.SelectSystemAssets), GetString(StringIndex.VMAX_1_2_Description));
            if (selectedAssetType == CollectionType.VMAX_3) return string.Format(GetString(StringIndex.SelectSystemAssets), GetString(StringIndex.VMAX_V3_Description));
            return string.Format(GetString(StringIndex.SelectSystemAssets), GetString(StringIndex.PMax_Prefix));
        }
    }
}
