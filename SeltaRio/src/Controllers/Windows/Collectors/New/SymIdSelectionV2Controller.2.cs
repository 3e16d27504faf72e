/*
 * Drives the SymId selection page. The constructor binds the panel to a view model that
 * SymIdSelectionServiceV2 builds with the process controller. Each time the step becomes active,
 * OnActive writes the first paragraph as hyperlink text chosen by the selected asset type. If the
 * SymId list is still empty, it also seeds the list from the SymId stored in the state manager.
 * Both "SelectedAssetType" and "SelectedSymId" must already be in the state manager when the step
 * activates.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Services.Collectors.State;
using Microsoft.IdentityModel.Tokens;
using SeltaRio.Services.Windows.Collectors.New;
using DotNetPLog;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    /// <summary>
    /// control class for Symophridy Id Selection page
    /// </summary>
    public class SymIdSelectionV2Controller : CustomLinkedListController
    {
        private readonly SymIdSelectionServiceV2 _service;
        /// <summary>
        /// The same control instance passed to the base, kept under its own type so its text block
        /// fields can be passed by ref.
        /// </summary>
        public _SymIdSelectionControlV2 Panel;
        private const string GartaTroSupportLinkForVmaxLegacy = "https://support.collector.example/articles/vmax-legacy";
        private const string GartaTroSupportLinkForVmax3 = "https://support.collector.example/articles/vmax3-powermax-profile";
        private const string GartaTroSupportLinkForPmax4 = "https://support.collector.example/articles/powermax-4";
        private readonly StateManager _stateManager;


        /// <summary>
        /// The process controller is used only to build the view model and is not kept.
        /// </summary>
        public SymIdSelectionV2Controller(_SymIdSelectionControlV2 _SymIdSelectionControlV2, StateManager stateManager,CollectorProcessController _controller) : base(_SymIdSelectionControlV2)
        {
            _stateManager = stateManager;
            Panel = _SymIdSelectionControlV2;
            _service = new SymIdSelectionServiceV2(this, _stateManager);
            _panel.DataContext = _service.GetViewModel(_controller);
        }
        protected override void OnActive()
        {
            CollectionType selectedAssetType = _stateManager.Get<CollectionType>("SelectedAssetType");
            var viewModel = (SymIdSelectionViewModel)_panel.DataContext;

            _panel.AddHyperlinkText(ref Panel.txbParagraphOne, GetAssetDescription(selectedAssetType));

            var newSiteConfig = _stateManager.Get<VMAXFileValidationResultViewModel>("SelectedSymId");

            // Seeding happens only while the list is empty, so re-entering the step does not add
            // the same SymId again.
            if (viewModel.SymIdList.IsNullOrEmpty())
            {
                viewModel.SymIdList.Add(newSiteConfig);
                // Selects the seeded entry, so the page opens with that SymId chosen.
                viewModel.SelectedSymID = newSiteConfig.SymId.Text;

            }
        }

        /// <summary>
        /// Picks the help text and link. VMAX_1_2 gets STRING_GET_SYM_ID_P2 with the legacy link.
        /// PMAX_4 gets STRING_GET_SYM_ID_P2_1 with the PowerMax 4 link. Every other type gets
        /// STRING_GET_SYM_ID_P2_1 with the VMAX3 link.
        /// </summary>
        private string GetAssetDescription(CollectionType selectedAssetType)
        {
            if (selectedAssetType == CollectionType.VMAX_1_2)
            {
                return string.Format(Strings.GetString(Strings.StringIndex.STRING_GET_SYM_ID_P2), GartaTroSupportLinkForVmaxLegacy);
            }

            var supportLink = selectedAssetType == CollectionType.PMAX_4
                ? GartaTroSupportLinkForPmax4
                : GartaTroSupportLinkForVmax3;

            // string.Format puts the link into placeholder {0} of the resource string.
            return string.Format(Strings.GetString(Strings.StringIndex.STRING_GET_SYM_ID_P2_1), supportLink);
        }
    }
}
