/*
 * The licence terms step of the welcome flow: it creates its panel and service and binds the
 * service's view model to the panel at construction.
 */
using System.Windows.Controls;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Introduction;
using SeltaRio.Services.DiscoveryPhaseSteps;

namespace SeltaRio.Controllers.DiscoveryPhaseControllers
{
    public class EulaStepController : LinkedListBaseController<_EulaPanelControl, EulaStepService>
    {
        public EulaStepController() : base(new _EulaPanelControl())
        {
            _service = new EulaStepService(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
