/*
 * The software update step of the welcome flow: it builds its control and service and binds the
 * view model at construction. On each activation it passes the current CanGoBack value to the
 * service.
 */
using System.Windows.Controls;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Introduction;
using SeltaRio.Services.DiscoveryPhaseSteps;

namespace SeltaRio.Controllers.DiscoveryPhaseControllers
{
    public class SoftwareUpdateStepController : LinkedListBaseController<_SoftwareUpdateStepControl, SoftwareUpdateStepService>
    {
        public SoftwareUpdateStepController() : base(new _SoftwareUpdateStepControl())
        {
            _service = new SoftwareUpdateStepService(this);
            _panel.DataContext = _service.GetViewModel();
        }

        /// <summary>
        /// SetCanGoBack runs before base.OnActive, so the service already has the current CanGoBack
        /// value when base activation proceeds.
        /// </summary>
        protected override void OnActive()
        {
            _service.SetCanGoBack(CanGoBack);

            base.OnActive();
        }
    }
}
