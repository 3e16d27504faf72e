/*
 * Builds the Nutanix version selection step (v4 API on Prism Central or the legacy API on Prism
 * Element). It creates the service with the caller's state manager and binds the panel to that
 * service's view model, so the choice lands in the state the connection step reads.
 */
using SeltaRio.Controls.Windows.Collectors.Nutanix;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Nutanix;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class NutanixVersionSelectionController : CustomLinkedListController
    {
        private NutanixVersionSelectionService _service;

        public NutanixVersionSelectionController(IStateManager stateManager)
            : base(new _NutanixVersionSelectionControl())
        {
            _service = new NutanixVersionSelectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel(stateManager);
        }
    }
}
