/*
 * Project name step that creates its service from the shared state manager. It exposes the
 * service's view model as both the ViewModel property and the panel's DataContext, so the two
 * refer to the same object.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class ProjectNameController : LinkedListBaseController<_BoundProjectNameControl, BoundProjectNameService>
    {
        public BoundProjectNameViewModel ViewModel { get; }

        public ProjectNameController(IStateManager stateManager) : base(new _BoundProjectNameControl())
        {
            _service = new BoundProjectNameService(this, stateManager);
            ViewModel = _service.GetViewModel();
            _panel.DataContext = ViewModel;
        }
    }
}
