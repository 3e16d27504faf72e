/*
 * Controller for the SAN Health information step: it creates an _InformationPanel, a service bound
 * to this controller, and sets the service's view model as the panel's DataContext.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Storage.SANHealth;
using SeltaRio.Services.Windows.Collectors.Storage.SANHealth;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.SANHealth
{
    public class InformationController : LinkedListBaseController<_InformationPanel, InformationService>
    {
        #region Constructor
        public InformationController() : base(new _InformationPanel())
        {
            _service = new InformationService(this);
            _panel.DataContext = _service.GetViewModel();
        }
        #endregion
    }
}
