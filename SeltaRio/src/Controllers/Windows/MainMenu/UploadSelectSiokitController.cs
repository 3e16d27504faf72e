using SeltaRio.Services.Windows.MainMenu;

namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.MainMenu.Tabs;

    /// <summary>
    /// Controller for the select siokit tab on the main menu
    /// </summary>
    public class UploadSelectSiokitController : LinkedListBaseController<_UploadSelectSiokitControl, UploadSelectSiokitService>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UploadSelectSiokitController() : base(new _UploadSelectSiokitControl())
        {
            // Built with this controller so it can follow the chain links set by
            // UploadTabController.
            _service = new UploadSelectSiokitService(this);

            _panel.DataContext = _service.GetViewModel();

        }
    }
}
