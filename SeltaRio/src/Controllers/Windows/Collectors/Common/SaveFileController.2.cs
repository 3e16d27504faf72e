/*
 * Drives a save-file step. The service gets the shared state manager and the options passed in,
 * and the panel binds to the service's view model. Each time the step becomes active, the service
 * is asked to set the file name.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Common;

namespace SeltaRio.Controllers.Windows.Collectors.Common
{
    [ExcludeFromCodeCoverage]
    public class SaveFileController : LinkedListBaseController<_SaveFileControl, SaveFileService>
    {
        private readonly IStateManager _stateManager;

        public SaveFileController(IStateManager stateManager, SaveFileOptions options)
            : base(new _SaveFileControl())
        {
            _stateManager = stateManager;
            _service = new SaveFileService(this, _stateManager, options);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override void OnActive()
        {
            // This is done on activation, not in the constructor, so it uses whatever state
            // earlier steps have stored by the time this step is shown.
            _service.SetFileName();
        }
    }
}
