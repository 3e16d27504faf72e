/*
 * Shows the Unity service modal and returns what the user entered as a credentials response. It
 * reuses the credentials base with the cached flag fixed to false. OpenModal gives null when no
 * modal exists, and otherwise reads the service's response once the dialog closes.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToArrayModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.ConnectToArrayServices;
using System.Diagnostics.CodeAnalysis;


namespace SeltaRio.Controllers.Modals.ConnectToArrayControllers
{
    [ExcludeFromCodeCoverage]
    public class UnityServiceController :
        CredentialsControllerBase<UnityServiceModal, UnityServiceService>
    {
        #region Constructors
        public UnityServiceController() : base(new UnityServiceModal(), false)
        {
            _service = new UnityServiceService(this);
            _modal.DataContext = _service.GetViewModel();
        }

        public override void OpenModal(out CredentialsResponseModel creds)
        {
            if(_modal == null)
            {
                creds = null;
                return;
            }
            base.ShowDialogModal();

            creds = _service.GetCredentialsResponseModel();
        }
        #endregion Constructors
    }
}
