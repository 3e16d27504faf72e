/*
 * Wizard step for choosing performance files. The constructor binds the panel to a
 * PerfFileSelectionViewModel and turns its first paragraph into hyperlinked text. Each time the
 * step is asked whether it can become active, it does three things: it clears earlier file picks
 * when the "IsSelectedBinFileChanged" flag in state is set, rewrites the header and paragraph for
 * the selected asset type, and reports whether the settings ask for performance collection.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.New;
using SeltaRio.Utility.Common;
using SeltaRio.Utility.Enums;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class PowerMaxPerfFileSelectionController : CustomLinkedListController
    {
        private const string SupportLinkForVmax3 = "https://help.collector.example/articles/vmax-3-performing-a-profile";
        private const string SupportLinkForVmax4 = "https://help.collector.example/articles/pmax-4-performing-a-profile";
        PowerMaxPerfFileSelectionService _service;
        public _VMAX3PerfFileSelection Panel;
        private readonly StateManager _stateManager;

        public PowerMaxPerfFileSelectionController(_VMAX3PerfFileSelection panel, StateManager stateManager) : base(panel)
        {
            Panel = panel;
            _stateManager = stateManager;
            _service = new PowerMaxPerfFileSelectionService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
            var viewModel = (PerfFileSelectionViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref panel.txbParagraphOne, viewModel.ParagraphOneText);
        }

        public override bool CanBeActive()
        {
            var selectedBinAssetTypeChanged = _stateManager.Get<bool>("IsSelectedBinFileChanged");
            var viewModel = (PerfFileSelectionViewModel)_panel.DataContext;

            // A changed bin selection discards the files picked earlier and disables Next, so the
            // user has to choose files again.
            if (selectedBinAssetTypeChanged)
            {
                viewModel.FileSelectionAttribute.Clear();
                viewModel.IsNextButtonEnabled = false;
            }

            // The texts are rewritten on every check, including when the return value keeps the
            // step out of the flow.
            SetHeaderAndParagraphTextFields(Panel);

            // The step takes part in the flow only when
            // AppRunner.Settings.WithPerformanceCollection is true.
            return AppRunner.Settings.WithPerformanceCollection;
        }

        private void SetHeaderAndParagraphTextFields(_VMAX3PerfFileSelection panel)
        {
            // Texts change only while the Pmax4 toggle is on, and only for PMAX_4 or VMAX_3; when
            // state holds no "SelectedAssetType", the enum's default value is compared instead.
            if (AppRunner.IsPmax4ToggleEnabled())
            {
                CollectionType selectedAssetType = _stateManager.Contains<CollectionType>("SelectedAssetType") ? _stateManager.Get<CollectionType>("SelectedAssetType") : default(CollectionType);
                if (selectedAssetType == CollectionType.PMAX_4)
                {
                    panel.HeaderText.Text = GetString(StringIndex.Gait_OSFilterSelPerfCollAttempt_Pmax_Type4Heading);
                    // The support link constant is formatted into the localized paragraph, and
                    // AddHyperlinkText then renders that paragraph into the text block.
                    panel.AddHyperlinkText(ref panel.txbParagraphOne, string.Format(GetString(StringIndex.Gait_UcodeFilterSelPerfCollAttempt_Pmax_Type4Paragraph), SupportLinkForVmax4));
                }
                if (selectedAssetType == CollectionType.VMAX_3)
                {
                    panel.HeaderText.Text = GetString(StringIndex.Gait_OSFilterSelPerfCollAttempt_Pmax_Type3Heading);
                    panel.AddHyperlinkText(ref panel.txbParagraphOne, string.Format(GetString(StringIndex.Gait_UcodeFilterSelPerfCollAttempt_Pmax_Type4Paragraph), SupportLinkForVmax3));
                }
            }
        }
    }
}
