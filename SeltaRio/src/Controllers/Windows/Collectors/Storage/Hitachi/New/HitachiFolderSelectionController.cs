/*
 * Runs the folder selection step for Hitachi exports. The panel is bound to a view model from
 * HitachiFolderSelectionService. Each activation picks the header and first paragraph according to
 * whether performance collection is switched on in the application settings.
 */
using DotNetPLog;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.Hitachi.New;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.Hitachi.New
{
    public class HitachiFolderSelectionController : CustomLinkedListController
    {
        private HitachiFolderSelectionService _service;
        public HitachiFolderSelectionController(IStateManager stateManager, CollectionType type) : base(new _FolderSelection())
        {
            _service = new HitachiFolderSelectionService(controller: this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        /// <summary>
        /// Runs on every activation, so the texts follow the current setting even if it changed
        /// after the page was built. Both branches write the same two fields; only the string keys
        /// differ.
        /// </summary>
        protected override void OnActive()
        {
            // The DataContext set in the constructor is cast back to reach the two text values.
            var vm = (FolderSelectionViewModel)_panel.DataContext;

            if (AppRunner.Settings.WithPerformanceCollection)
            {
                vm.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceSelectionHeaderText);
                vm.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceCSVDataFormatFolderText);
            }
            else
            {
                vm.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceSelectionFolderPagePerformanceDisabledHeaderText);
                vm.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceCSVDataFormatFolderPerformanceDisabledText);
            }
        }

        public override void SetStepInactive()
        {
            base.SetStepInactive();
        }
    }
}
