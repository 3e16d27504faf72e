/*
 * Wizard step for choosing files. It binds the given _FileSelection panel to a view model that
 * PowerMaxFileSelectionService builds with a false argument, then shows the first paragraph as
 * hyperlinked text.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.New;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class PowerMaxFileSelectionController : CustomLinkedListController
    {
        public _FileSelection Panel;
        private readonly PowerMaxFileSelectionService _service;
        private readonly StateManager _stateManager;

        public PowerMaxFileSelectionController(_FileSelection panel, StateManager stateManager) : base(panel)
        {
            Panel = panel;
            _stateManager = stateManager;
            _service = new PowerMaxFileSelectionService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel(false);
            var viewModel = (FileSelectionViewModel) _panel.DataContext;
            // Runs after the data context is set, because the paragraph text comes from the bound
            // FileSelectionViewModel; the text block is passed by reference.
            _panel.AddHyperlinkText(ref Panel.txbParagraphOne, viewModel.ParagraphOneText);
        }
    }
}
