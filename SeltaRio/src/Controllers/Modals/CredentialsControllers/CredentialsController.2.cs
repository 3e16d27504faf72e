/*
 * Credentials controller for a target. The constructor builds the service around this controller
 * and binds the modal to a view model made from the username, the cached-password flag and the
 * target's display name. SetPassword passes a SecureString to the service, and OpenModal focuses a
 * field, shows the dialog and returns the service's credentials.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Helper;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class CredentialsController : CredentialsControllerBase<Controls.Modals.CredentialsModals.CredentialsModal, Services.Modals.CredentialsServices.CredentialsService>
    {
        public CredentialsController(string userName, bool passwordIsCached, string targetDisplayName) : base(new Controls.Modals.CredentialsModals.CredentialsModal(), passwordIsCached)
        {
            _service = new Services.Modals.CredentialsServices.CredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached, targetDisplayName);
        }

        public void SetPassword(System.Security.SecureString password)
        {
            _service.SetPassword(password);
        }

        public override void OpenModal(out Models.DataModels.CredentialsResponseModel model)
        {
            // With no modal, the out value is null and no dialog opens.
            if (_modal == null)
            {
                model = null;
                return;
            }


            // A cached password puts focus on the password box; otherwise the username box takes
            // focus, before the dialog is shown.
            if (_isPasswordCached)
                _modal.pwdBoxPassword.FocusAndSelectAll();
            else
                _modal.txtUsername.FocusAndSelectAll();

            base.ShowDialogModal();
            model = _service.GetCredentialsResponseModel();
        }
    }
}
