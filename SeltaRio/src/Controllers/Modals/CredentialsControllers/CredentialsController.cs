/*
 * Shows the general credentials modal, optionally with an SSL warning, and returns what the user
 * entered. The view model is built from the user name, the cached-password flag, the target name
 * and the warning flag. SetPassword lets a caller hand a password to the service before the dialog
 * opens.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentialsServices;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class CredentialsController :
        CredentialsControllerBase<CredentialsModal, CredentialsService>
    {
        #region Constructors
        public CredentialsController(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning) : base(new CredentialsModal(), passwordIsCached)
        {
            _service = new CredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached, targetDisplayName);
        }

        public void SetPassword(SecureString password)
        {
            _service.SetPassword(password);
        }

        public override void OpenModal(out CredentialsResponseModel model)
        {
            if (_modal == null)
            {
                model = null;
                return;
            }

            // With a cached password, the password box gets focus and selection so the user can
            // keep it or type over it. Otherwise typing starts in the user name box. Focus is set
            // before the blocking call.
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
