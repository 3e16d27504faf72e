/*
 * Runs the performance file selection step for VMAX_3 and PMAX_4 arrays. The constructor binds a
 * view model from PowerMaxPerfFileSelectionService and fills the first paragraph. Each time the
 * wizard asks whether the step may become active, it clears earlier file choices if the selected
 * bin file changed and rewrites the page texts for the selected asset type. The step is shown only
 * when performance collection is enabled.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.New;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class PowerMaxPerfFileSelectionController : CustomLinkedListController
    {
        private PowerMaxPerfFileSelectionService _service;
        public _VMAX3PerfFileSelection Panel;
        private readonly StateManager _stateManager;
        
        /// <summary>
        /// Support article addresses inserted into the paragraph texts for VMAX_3 and for PMAX_4
        /// pages.
        /// </summary>
        private const string SupportLinkForVmax3 = "https://www.torritix.com/support/kbdoc/231207";
        private const string SupportLinkForVmax4 = "https://www.torritix.com/support/kbdoc/231202";
        
        public PowerMaxPerfFileSelectionController(_VMAX3PerfFileSelection panel, StateManager stateManager) : base(panel)
        {
            Panel = panel;
            _stateManager = stateManager;

            _service = new PowerMaxPerfFileSelectionService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();

            var vm = (PerfFileSelectionViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref panel.txbParagraphOne, vm.ParagraphOneText);
        }

        /// <summary>
        /// The side effects run even when this returns false, so the page is reset and retitled
        /// whether or not it is shown.
        /// </summary>
        public override bool CanBeActive()
        {
            bool isSelectedBinFileChanged = _stateManager.Get<bool>("IsSelectedBinFileChanged");
            var vm = (PerfFileSelectionViewModel)_panel.DataContext;
            // A changed bin file empties the chosen performance files and disables Next.
            if (isSelectedBinFileChanged)
            {
                vm.FileSelectionAttribute.Clear();

                vm.IsNextButtonEnabled = false;
            }
            SetHeaderAndParagraphTextFields(Panel);

            return AppRunner.Settings.WithPerformanceCollection;
        }

        private void SetHeaderAndParagraphTextFields(_VMAX3PerfFileSelection panel)
        {
            // Falls back to CollectionType.NONE when no asset type is stored. NONE matches neither
            // text branch, so only SelectImplDisabled is shown.
            var selectedAssetType = _stateManager.Contains<CollectionType>("SelectedAssetType") ? (int)_stateManager.Get<CollectionType>("SelectedAssetType") : (int)CollectionType.None;

            // PMAX_4 fills HeaderText, the first paragraph and the implementation archive
            // paragraph, each with the PMAX_4 article address.
            if (selectedAssetType == (int)CollectionType.PMAX_4)
            {
                panel.HeaderText.Text = Strings.GetString(Strings.StringIndex.PerfFilePageHeaderTextVmax4);
                panel.AddHyperlinkText(ref panel.txbParagraphOne, string.Format(Strings.GetString(Strings.StringIndex.PerfFilePageParagraphOneTextVmax), SupportLinkForVmax4));
                panel.AddHyperlinkText(ref panel.implTxbParagraphOne, string.Format(Strings.GetString(Strings.StringIndex.PerfFilePageParagraphImplArchiveText), SupportLinkForVmax4));
            }

            // VMAX_3 sets only HeaderText and the first paragraph, with the VMAX_3 article
            // address.
            if (selectedAssetType == (int)CollectionType.VMAX_3)
            {
                panel.HeaderText.Text = Strings.GetString(Strings.StringIndex.PerfFilePageHeaderTextVmax3);
                panel.AddHyperlinkText(ref panel.txbParagraphOne, string.Format(Strings.GetString(Strings.StringIndex.PerfFilePageParagraphOneTextVmax), SupportLinkForVmax3));
            }

            // PMAX_4 also fills Header and ParagraphOne and shows the enabled implementation
            // selector. Every other type shows the disabled selector instead.
            if (selectedAssetType == (int)CollectionType.PMAX_4)
            {
                panel.Header.Text = Strings.GetString(Strings.StringIndex.PerfFilePageHeaderTextVmax4);
                panel.AddHyperlinkText(ref panel.ParagraphOne, string.Format(Strings.GetString(Strings.StringIndex.PerfFilePageParagraphOneTextVmax), SupportLinkForVmax4));

                panel.SelectImplEnabled.Visibility = Visibility.Visible;

                panel.SelectImplDisabled.Visibility = Visibility.Hidden;
            }
            else
            {
                panel.SelectImplDisabled.Visibility = Visibility.Visible;
                panel.SelectImplEnabled.Visibility = Visibility.Hidden;
            }
        }

    }
}
