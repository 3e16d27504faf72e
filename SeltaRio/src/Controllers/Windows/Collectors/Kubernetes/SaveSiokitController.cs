/*
 * Builds the Kubernetes save step. The service receives the shared state manager, the panel binds
 * to the service's view model, and each activation asks the service to set the file name.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    public class SaveSiokitController : LinkedListBaseController<SaveSiokitView, SaveSiokitService>
    {
        private readonly IStateManager _stateManager;

        public SaveSiokitController(IStateManager stateManager)
            : base(new SaveSiokitView())
        {
            _service = new SaveSiokitService(this, stateManager);
            Panel.DataContext = _service.GetViewModel();
            // The field is assigned after the service is built; the service was given the
            // parameter directly.
            _stateManager = stateManager;
        }

        protected override void OnActive()
        {
            // Called on each activation so it can use state stored by earlier steps.
            _service.SetFileName();
        }
    }
}
