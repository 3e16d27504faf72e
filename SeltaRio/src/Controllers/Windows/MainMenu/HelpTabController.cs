/*
 * Builds the help tab panel, binds it to a HelpTabService view model built from the header view
 * model, and fills its two paragraphs with linked text.
 */
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Models.ViewModels.Windows.MainMenu.TabModel.HelpTab;
using SeltaRio.Services.Windows.MainMenu.TabServices.HelpTab;

namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.MainMenuTabs.HelpTab;
using SeltaRio.Controls.Windows.MainMenu.Tabs;
using SeltaRio.Utility;

    /// <summary>
    /// Controller for help tab
    /// </summary>
    public class HelpTabController : ControlBaseController<_HelpTabControl, HelpTabService>
    {
        /// <summary>
        /// Header Controller
        /// </summary>
        private HeaderTabContentController _contentController;

        /// <summary>
        /// Controller Constructor
        /// </summary>
        /// <param name="contentController">Header content controller</param> 
        /// <param name="headerViewModel">Header view model</param>
        public HelpTabController(HeaderTabContentController contentController, HeaderViewModel headerViewModel) : base(new _HelpTabControl())
        {
            // Kept so that HeaderContent can expose the parent tab content panel.
            _contentController = contentController;
            _service = new HelpTabService(this, headerViewModel);

            HelpTabViewModel viewModel = _service.GetViewModel();
            // DataContext is set first; the two paragraphs are then filled from the same view
            // model through AddTextWithLinks rather than through binding.
            _panel.DataContext = viewModel;

            _panel.HelpParagraphOne.AddTextWithLinks(viewModel.HelpParagraphOne);

            _panel.SupportBundleParagraph.AddTextWithLinks(viewModel.SupportBundleParagraph);
        }
        /// <summary>
        /// Header
        /// </summary>
        public _HeaderTabContentControl HeaderContent => _contentController.Panel;
    }
}
