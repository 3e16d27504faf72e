/*
 * Credentials controller for the Unity service modal. The constructor creates the service around
 * this controller and binds the modal to its view model.
 */
using SeltaRio.Services.Modals.ConnectToArrayServices;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToArrayModals;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToArrayControllers
{
    [ExcludeFromCodeCoverage]
    public class UnityServiceController : CredentialsControllerBase<UnityServiceModal, UnityServiceService>
    {
        public UnityServiceController() : base(new UnityServiceModal(),false)
        {
            _service = new UnityServiceService(this);
            _modal.DataContext = _service.GetViewModel();
        }

        public override void OpenModal(out CredentialsResponseModel creds)
        {
            // If there is no modal, the out value is null and no dialog is shown.
            if (_modal == null)
            {
                creds = null;
                return;
            }

            base.ShowDialogModal();

            // The credentials are read only after ShowDialogModal returns, so they reflect
            // whatever the dialog left in the service.
            creds = _service.GetCredentialsResponseModel();
        }
    }
}
