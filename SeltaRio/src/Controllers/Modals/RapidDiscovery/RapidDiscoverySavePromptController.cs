/*
 * Controller for the rapid-discovery save prompt, whose window is created late. The constructor
 * creates only the service, so _modal stays null and the inherited open and close calls do nothing
 * until SetDataContext builds the window. Each SetDataContext call replaces the window.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoverySavePromptController : BaseModalController<RapidDiscoverySavePromptModal, RapidDiscoverySavePromptService>
    {
        public RapidDiscoverySavePromptController()
        {
            _service = new RapidDiscoverySavePromptService(this);
        }
        public void SetDataContext(RapidDiscoverySavePromptViewModel viewModel)
        {
            _modal = new RapidDiscoverySavePromptModal
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
