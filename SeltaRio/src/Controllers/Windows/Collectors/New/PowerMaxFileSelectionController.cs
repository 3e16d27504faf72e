/*
 * Runs the step for choosing PowerMax files. The panel is bound to a view model from
 * PowerMaxFileSelectionService, and its first paragraph is filled as hyperlink text from that view
 * model.
 */
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using GartaTro.Collector.Common.Helper;
using SeltaRio.Services.Collectors.New;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class PowerMaxFileSelectionController : CustomLinkedListController
    {
        private readonly PowerMaxFileSelectionService _service;
        public _FileSelection Panel;
        private StateManager _stateManager;
        public PowerMaxFileSelectionController(_FileSelection panel, StateManager stateManager) : base(panel)
        {
            Panel = panel;
            _stateManager = stateManager;
            _service = new PowerMaxFileSelectionService(this, _stateManager);
            // The view model is requested with false. The paragraph below is filled from it, so
            // the DataContext must be set first.
            _panel.DataContext = _service.GetViewModel(false);

            var vm = (FileSelectionViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref Panel.txbParagraphOne, vm.ParagraphOneText);
        }
    }
}
