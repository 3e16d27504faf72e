/*
 * Creates a wizard step on a new _HitachiClusterSelectionControl and takes its data context from a
 * HitachiClusterSelectionServiceV2 that shares the caller's StateManager.
 */
using Collector.UI.Common.Helpers;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Storage.Hitachi;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.Hitachi;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class HitachiClusterSelectionControllerV2 : CustomLinkedListController
    {
        HitachiClusterSelectionServiceV2 _service;
        private readonly StateManager _stateManager;
        public HitachiClusterSelectionControllerV2(StateManager stateManager) : base(new _HitachiClusterSelectionControl())
        {
            _stateManager = stateManager;
            // The service is built first because its GetViewModel result becomes the panel's data
            // context, and the service gets this controller and the shared state.
            _service = new HitachiClusterSelectionServiceV2(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
