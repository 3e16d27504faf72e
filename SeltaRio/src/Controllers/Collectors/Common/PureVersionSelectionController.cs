/*
 * Builds the Pure version selection step. It creates the service with the caller's state manager
 * and binds the panel to that service's view model, so the selections land in state that the
 * caller shares.
 */
using SeltaRio.Controls.Windows.Collectors.Storage.Pure;
using SeltaRio.Helper;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class PureVersionSelectionController : CustomLinkedListController
    {   
        private PureVersionSelectionService _service;

        public PureVersionSelectionController(IStateManager stateManager)
            : base(new _PureVersionSelectionControl())
        {
            _service = new PureVersionSelectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel(stateManager);
        }
    }
}
