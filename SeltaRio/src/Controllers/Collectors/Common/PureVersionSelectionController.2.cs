/*
 * Version selection step whose service is built from the shared state manager, which is also
 * passed to GetViewModel when the panel is bound once, at construction.
 */
using SeltaRio.Controls.Windows.Collectors.Storage.Pure;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class PureVersionSelectionController : CustomLinkedListController
    {
        private readonly PureVersionSelectionService _service;

        public PureVersionSelectionController(IStateManager stateManager) : base(new _PureVersionSelectionControl())
        {
            _service = new PureVersionSelectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel(stateManager);
        }
    }
}
