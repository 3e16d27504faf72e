/*
 * Builds the project-name step, binding its panel to the service's view model as soon as the
 * controller is created.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Shared;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class ProjectNameController : LinkedListBaseController<_ProjectNameControl, ProjectNameService>
    {
        public ProjectNameController() : base(new _ProjectNameControl())
        {
            _service = new ProjectNameService(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
