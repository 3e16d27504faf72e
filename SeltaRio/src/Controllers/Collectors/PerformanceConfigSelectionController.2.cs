/*
 * Binds a performance-config selection panel to a service built from this controller and its own
 * StateManager, then sets the service's view model as the panel's data context.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors
{
    public class PerformanceConfigSelectionController : LinkedListBaseController<_PerformanceConfigSelectionControl, PerformanceConfigSelectionService>
    {
        /// <summary>
        /// Private to this step and not shared with the other wizard steps.
        /// </summary>
        private StateManager _stateManager = new StateManager();

        public PerformanceConfigSelectionController() 
            : base(new _PerformanceConfigSelectionControl())
        {
            _service = new PerformanceConfigSelectionService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
