/*
 * Final step of KubernetesController's flow; it binds its view to the KubernetesCompleteService
 * view model only when the step becomes active.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    public class KubernetesCompleteController : LinkedListBaseController<KubernetesCompleteView, KubernetesCompleteService>
    {
        private readonly IStateManager _stateManager;

        public KubernetesCompleteController(IStateManager stateManager) : base(new KubernetesCompleteView())
        {
            _stateManager = stateManager;
            _service = new KubernetesCompleteService(this, stateManager);
        }

        protected override void OnActive()
        {
            // The view model is fetched on every activation rather than once in the constructor,
            // so the bound model comes from the service after earlier steps have run.
            Panel.DataContext = _service.GetViewModel();
            base.OnActive();
        }
    }
}
