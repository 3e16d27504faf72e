/*
 * Runs the rapid discovery server selection step. The typed base holds both the control and the
 * service. The constructor creates the service with this controller and the shared state and binds
 * its view model to the panel. PromptForSaveConfig passes the save-configuration prompt through to
 * the service, and GetPanel returns the typed control.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Services.Windows.Collectors.RapidDiscovery;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Windows.Collectors.RapidDiscovery
{
    public class RapidDiscoveryServerSelectController : LinkedListBaseController<_RapidDiscoveryServerSelectControl, RapidDiscoveryServerSelectService>
    {
        public RapidDiscoveryServerSelectController(IStateManager stateManager) : base(new _RapidDiscoveryServerSelectControl())
        {
            // The service must be assigned before GetViewModel is called on the next line.
            _service = new RapidDiscoveryServerSelectService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        public void PromptForSaveConfig()
        {
            _service.PromptForSaveConfig();
        }

        public _RapidDiscoveryServerSelectControl GetPanel()
        {
            return _panel;
        }
    }
}
