using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// Wizard step for choosing the array family; it only binds the view model and turns the first
    /// paragraph into hyperlink text.
    /// </summary>
    public class VMAXFamilyV2Controller : LinkedListBaseController<_VMAXFamilyControlV2, VMAXFamilyServiceV2>
    {
        public VMAXFamilyV2Controller(StateManager _stateManager, CollectorProcessController _controller) : base(new _VMAXFamilyControlV2())
        {
            _service = new VMAXFamilyServiceV2(this, _stateManager, _controller);
            _panel.DataContext = _service.GetViewModel();
            var viewModel = (VMAXFamilyViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref _panel.txbParagraphOne, viewModel.ParagraphOneText);
        }
    }
}
