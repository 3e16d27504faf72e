/*
 * Prompts for Active Directory credentials in a modal and returns them as a
 * CredentialsResponseModel. The view model is built from the user name and whether a password is
 * already cached. OpenModal returns null when there is no modal; otherwise it sets focus, blocks
 * on the dialog and reads the service's response.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentailsServices;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class ADCredentialsController :
        CredentialsControllerBase<ADCredentialsModal, ADCredentialsService>
    {
        #region Constructors
        public ADCredentialsController(string userName, bool passwordIsCached) : base(new ADCredentialsModal(), passwordIsCached)
        {
            _service = new ADCredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached);
        }

        public override void OpenModal(out CredentialsResponseModel model)
        {
            if (_modal == null)
            {
                model = null;
                return;
            }
		    // A cached password gets selected so it can be overwritten directly. Without one,
		    // focus starts on the user name.
		    if (_isPasswordCached)
		    {
                _modal.pwdBoxPassword.FocusAndSelectAll();
		    }
		    else
		    {
                _modal.txtUsername.FocusAndSelectAll();
		    }
            base.ShowDialogModal();

            model = _service.GetCredentialsResponseModel();
        }
        #endregion Constructors
    }
}
