/*
 * Folder selection step that binds a view model built for the given collection type and legacy
 * flag. For two collection types, paragraph two A is rendered with hyperlink text. On activation,
 * for one collection type, it refreshes the header and first-paragraph texts from localized
 * strings, depending on whether performance collection is on.
 */
using DotNetPLog;

using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;

using GartaTro.Collector.Common;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class FolderSelectionControllerV2 : CustomLinkedListController
    {
        private FolderSelectionServiceV2 _service;
        public FolderSelectionControllerV2(IStateManager stateManager, CollectionType type, bool isLegacy = false) : base(new _FolderSelection())
        {
            _service = new FolderSelectionServiceV2(this);
            _panel.DataContext = _service.GetViewModel(type, isLegacy);
            var vm = (FolderSelectionViewModel)_panel.DataContext;
            if (type == CollectionType.Networker || type == CollectionType.Netbackup)
            {
                _panel.AddHyperlinkText(ref ((_FolderSelection)_panel).txbParagraphTwoA, vm.ParagraphTwoAText);
            }
        }

        protected override void OnActive()
        {
            var viewModel = (FolderSelectionViewModel)_panel.DataContext;
            // Checked on every activation against the current global settings, so the texts follow
            // the settings at that moment; for every other type the view model is left as built.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
            {
                if (AppRunner.Settings.WithPerformanceCollection)
                {
                    viewModel.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.ConfLocationZipFileWithPerformanceHeader);
                    viewModel.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.ParagraphOneZipCsvTextWithPerformance);
                }
                else
                {
                    viewModel.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.ConfLocationZipFileWithoutPerformanceHeader);
                    viewModel.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.ParagraphOneZipCsvTextWithoutPerformance);
                }
            }
        }

        public override void SetStepInactive()
        {
            var vm = (FolderSelectionViewModel)_panel.DataContext;
            base.SetStepInactive();
        }
    }
}
