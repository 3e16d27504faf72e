/*
 * Builds the Kubernetes upload options step. It rejects a null state manager, hands it to a new
 * service, and binds the panel to that service's view model.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    public class UploadOptionsController : LinkedListBaseController<UploadOptionsView, UploadOptionsService>
    {
        public UploadOptionsController(IStateManager stateManager)
            : base(new UploadOptionsView())
        {
            // Checked before the service is built so a null state manager never reaches it.
            Enforce.NotNull(stateManager, nameof(stateManager));
            _service = new UploadOptionsService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
