/*
 * Builds the Dossier scan options step. The service gets the shared state manager, and the panel
 * binds to the view model that service returns.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Dossier;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Dossier;

namespace SeltaRio.Controllers.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ScanOptionsController : LinkedListBaseController<_ScanOptions, ScanOptionsService>
    {
        public ScanOptionsController(IStateManager stateManager)
            : base(new _ScanOptions())
        {
            // The service has to exist first because the view model comes from it.
            _service = new ScanOptionsService(this, stateManager);
            var viewModel = _service.GetViewModel();
            _panel.DataContext = viewModel;
        }
    }
}
