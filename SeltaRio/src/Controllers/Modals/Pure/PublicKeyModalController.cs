/*
 * Wraps the public-key modal. The constructor creates only the service, and the window is built
 * when a view model is supplied.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Pure;
using SeltaRio.Models.ViewModels.Modals.Pure;
using SeltaRio.Services.Modals.Pure;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Pure
{
    [ExcludeFromCodeCoverage]
    public class PublicKeyModalController : BaseModalController<PublicKeyModal, PublicKeyModalService>
    {
        public PublicKeyModalController() : base()
        {
            _service = new PublicKeyModalService(this);
        }

        /// <summary>
        /// Every call creates a new window from the service's view model and drops the previous
        /// one, so call it before opening.
        /// </summary>
        public void SetDataContext(PublicKeyModalViewModel viewModel)
        {
            _modal = new PublicKeyModal()
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
