/*
 * Controller for the VMAX introduction step. It binds the service's view model to the panel and
 * puts that view model's instructions text into the instructions paragraph as hyperlink text.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class VMAXIntroductionController : LinkedListBaseController<_VMAXIntroduction, VMAXIntroductionService>
    {
        #region Constructor
        public VMAXIntroductionController() : base(new _VMAXIntroduction())
        {
            _service = new VMAXIntroductionService(this);
            _panel.DataContext = _service.GetViewModel();

            // The cast needs the DataContext set just above and throws if the service returns
            // another view model type.
            VMAXIntroductionViewModel viewModel = (VMAXIntroductionViewModel)_panel.DataContext;

            _panel.AddHyperlinkText(ref _panel.txbInstructionsParagraph, viewModel.InstructionsParagraphText);
        }
        #endregion
    }
}
