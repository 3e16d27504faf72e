/*
 * Save-file step shared by several collectors: the caller's SaveFileOptions go to SaveFileService,
 * which supplies the page's view model.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Common;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Common
{
    [ExcludeFromCodeCoverage]
    public class SaveFileController : LinkedListBaseController<_SaveFileControl, SaveFileService>
    {
        private readonly IStateManager _stateManager;

        public SaveFileController(IStateManager stateManager, SaveFileOptions options) : base(new _SaveFileControl())
        {
            _stateManager = stateManager;
            _service = new SaveFileService(this, _stateManager, options);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override void OnActive()
        {
            // Asks the service for a file name every time the step becomes active, not only once.
            _service.SetFileName();
        }
    }
}
