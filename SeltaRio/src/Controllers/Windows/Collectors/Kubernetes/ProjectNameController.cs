/*
 * Project name step of KubernetesController's flow, bound to a ProjectNameService view model and
 * skipped unless the upload option in shared state allows it.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    public class ProjectNameController : LinkedListBaseController<ProjectNameView, ProjectNameService>
    {
        private IStateManager _stateManager;

        public ProjectNameController(IStateManager stateManager) : base(new ProjectNameView())
        {
            _stateManager = stateManager;
            _service = new ProjectNameService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        public override bool CanBeActive()
        {
            // Contains guards Get, so a missing UploadOption key gives true. A stored value of
            // UploadNow also gives true, and any other stored value gives false.
            if (_stateManager.Contains<CollectorRunOutputOptions>("UploadOption") && _stateManager.Get<CollectorRunOutputOptions>("UploadOption") != CollectorRunOutputOptions.UploadNow)
            {
                return false;
            }
            return true;
        }
    }
}
