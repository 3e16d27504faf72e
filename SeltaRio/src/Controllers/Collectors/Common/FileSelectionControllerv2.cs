/*
 * File selection step that binds its service's view model at construction and, before each
 * activation, has the service restore the collection type.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class FileSelectionControllerV2 : CustomLinkedListController
    {
        private FileSelectionServiceV2 _service;
        /// <summary>
        /// This overload only stores the given panel; it sets up no service or view model.
        /// </summary>
        public FileSelectionControllerV2(_FileSelection fileSelection) : base(fileSelection)
        {

        }
        public FileSelectionControllerV2(IStateManager stateManager) : base(new _FileSelection())
        {
            _service = new FileSelectionServiceV2(this, stateManager);
            _panel.DataContext = _service.GetViewModel(false);
            var vm = (FileSelectionViewModel)_panel.DataContext;
            // For one collection type, the first paragraph is rendered with hyperlink text taken
            // from the view model.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_1_2)
            {
                _panel.AddHyperlinkText(ref ((_FileSelection)_panel).txbParagraphOne, vm.ParagraphOneText);
            }
        }

        protected override void OnActive()
        {
            _service.RestoreCollectionType();
            base.OnActive();
        }
    }
}
