/*
 * Final step that binds a general view model at construction and, on each activation, replaces it
 * with one specific to the output option stored in the shared state under the key UploadOption.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public sealed class SuccessController : LinkedListBaseController<_SuccessControl, SuccessService>
    {
        private IStateManager _stateManager;
        public SuccessController(IStateManager stateManager) : base(new _SuccessControl())
        {
            _stateManager = stateManager;
            _service = new SuccessService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override void OnActive()
        {
            var output = _stateManager.Get<CollectorRunOutputOptions>("UploadOption");
            _panel.DataContext = _service.GetSpecificViewModel(output);
        }
    }
}
