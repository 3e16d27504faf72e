/*
 * The Nutanix step that picks the API (Prism Central v4 or the legacy Prism Element v1/v2), built
 * the same way as PureVersionSelectionController; NutanixController and
 * NutanixVersionSelectionService use it. The service stores the choice under "VersionSelected" for
 * the connection step.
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
