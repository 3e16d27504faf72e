/*
 * Saved-configuration option step that creates its service with this controller and binds the
 * service's view model to its panel once, at construction.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.DiscoveryPhaseSteps;
using SeltaRio.Services.DiscoveryPhaseSteps;

namespace SeltaRio.Controllers.Collectors
{
    public class SavedConfigOptionStepController : LinkedListBaseController<SavedConfigOptionStepControl, SavedConfigOptionStepService> 
    {
		public SavedConfigOptionStepController() : base(new SavedConfigOptionStepControl())
		{
			_service = new SavedConfigOptionStepService(this);
			_panel.DataContext = _service.GetViewModel();
        }
    }
}
