/*
 * Wraps the dossier cancel-confirmation modal and its service. The window is not built in the
 * constructor but in SetDataContext, from a view model passed through the service.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Dossier;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Dossier
{
    public class DossierCancelConfirmationController : BaseModalController<DossierCancelConfirmationModal, DossierCancelConfirmationService>
    {
        public DossierCancelConfirmationController() : base()
        {
            _service = new DossierCancelConfirmationService(this);
        }

        /// <summary>
        /// Each call creates a new window and replaces any earlier one, so bindings from a previous
        /// view model are not reused.
        /// </summary>
        public void SetDataContext(DossierCancelConfirmationViewModel viewModel)
        {
            _modal = new DossierCancelConfirmationModal()
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
