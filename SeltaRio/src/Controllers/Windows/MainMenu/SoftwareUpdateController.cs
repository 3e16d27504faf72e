using SeltaRio.Services.Windows.MainMenu;
using System.Windows;

namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.MainMenu.Tabs;
using SeltaRio.Utility;

    /// <summary>
    /// Controller for the software update tab on the main menu
    /// </summary>
    public class SoftwareUpdateController : ControlBaseController<_SoftwareUpdateTab, SoftwareUpdateService>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SoftwareUpdateController() : base(new _SoftwareUpdateTab())
        {
            // Unlike the other services, this one is built without a reference to its controller.
            _service = new SoftwareUpdateService();

            _panel.DataContext = _service.GetViewModel();
        }
    }
}
