/*
 * Controller for the rapid-discovery remove modal. The caller's view model passes through the
 * service's GetViewModel, and the result becomes the window's DataContext. Showing and closing are
 * inherited unchanged.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryRemoveController : BaseModalController<RapidDiscoveryRemoveModal, RapidDiscoveryRemoveService>
    {
        #region Constructors
        public RapidDiscoveryRemoveController(RapidDiscoveryRemoveViewModel viewModel)
        {
            _service = new RapidDiscoveryRemoveService(this);
            _modal = new RapidDiscoveryRemoveModal();
            _modal.DataContext = _service.GetViewModel(viewModel);
        }
        #endregion
    }
}
