/*
 * The identity confirmation step of the welcome flow: it builds its control and its service and
 * binds the service's view model to the panel once, at construction.
 */
using System.Windows.Controls;

using SeltaRio.Controllers.Base;
using SeltaRio.Services.DiscoveryPhaseSteps;
using SeltaRio.Controls.Windows.Introduction;

namespace SeltaRio.Controllers.DiscoveryPhaseControllers
{
    public class ConfirmIdentityStepController : LinkedListBaseController<_ConfirmIdentityStepControl, ConfirmIdentityStepService>
    {
        public ConfirmIdentityStepController() : base(new _ConfirmIdentityStepControl())
        {
            _service = new ConfirmIdentityStepService(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
