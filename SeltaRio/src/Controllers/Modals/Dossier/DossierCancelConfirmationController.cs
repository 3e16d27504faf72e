/*
 * Controller for the dossier cancel-confirmation modal. The service exists from construction, but
 * the modal is only built by SetDataContext.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Dossier;

namespace SeltaRio.Controllers.Modals.Dossier
{
    public class DossierCancelConfirmationController : BaseModalController<DossierCancelConfirmationModal, DossierCancelConfirmationService>
    {
        public DossierCancelConfirmationController()
        {
            _service = new DossierCancelConfirmationService(this);
        }

        /// <summary>
        /// Must run before the modal is opened. Each call replaces any earlier modal with a new one
        /// bound to the service's view model.
        /// </summary>
        public void SetDataContext(DossierCancelConfirmationViewModel viewModel)
        {
            _modal = new DossierCancelConfirmationModal
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
