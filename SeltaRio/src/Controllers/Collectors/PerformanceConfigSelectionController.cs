/*
 * Creates the performance-configuration selection step. It builds the panel, gives the service a
 * state manager of its own, and binds the panel to the service's view model.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Helper;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors
{
    public class PerformanceConfigSelectionController : LinkedListBaseController<_PerformanceConfigSelectionControl, PerformanceConfigSelectionService>
    {
        /// <summary>
        /// Each controller creates its own state manager, used by the service built below.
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
