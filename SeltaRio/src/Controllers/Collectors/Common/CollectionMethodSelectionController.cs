/*
 * Collection method selection step that builds its service and, once at construction, binds the
 * view model the service creates from the shared state manager.
 */
using DotNetPLog;

using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class CollectionMethodSelectionController : CustomLinkedListController
    {
        private CollectionMethodSelectionService _service;
        public CollectionMethodSelectionController(IStateManager stateManager) : base(new CollectionMethodSelectionControl())
        {
            _service = new CollectionMethodSelectionService(this);
            _panel.DataContext = _service.GetViewModel(stateManager);
        }
    }
}
