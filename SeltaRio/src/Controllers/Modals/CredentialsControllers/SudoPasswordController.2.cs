/*
 * Sudo password controller for a target. The constructor builds the service around this controller
 * and binds the modal to a view model made from the display name and the cached flag; OpenModal
 * shows the dialog and returns the service's credentials.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentialsServices;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class SudoPasswordController : CredentialsControllerBase<SudoPasswordModal, SudoPasswordService>
    {
        public SudoPasswordController(bool isSudoPasswordCached, string targetDisplayName) : base(new SudoPasswordModal(), isSudoPasswordCached)
        {
            this._service = new SudoPasswordService(this);
            this._modal.DataContext = this._service.GetViewModel(targetDisplayName, isSudoPasswordCached);
        }

        public override void OpenModal(out CredentialsResponseModel creds)
        {
            // With no modal, the out value is null and no dialog opens.
            if (_modal == null)
            {
                creds = null;
                return;
            }

            // Only a cached password changes focus; when no password is cached, the focus is left
            // as it is.
            if (this._isPasswordCached)
            {
                this._modal.pwdBoxPassword.FocusAndSelectAll();
            }

            base.ShowDialogModal();

            creds = this._service.GetCredentialsResponseModel();
        }
    }
}
