/*
 * Asks for a sudo password for a named target through a modal. The base gets the
 * cached-sudo-password flag, which the service also receives along with the display name. After
 * the blocking dialog, the service's response goes back through the out parameter, or null if no
 * modal exists.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentialsServices;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class SudoPasswordController :
        CredentialsControllerBase<SudoPasswordModal, SudoPasswordService>
    {
        #region Constructors
        public SudoPasswordController(bool isSudoPasswordCached, string targetDisplayName) :
            base(new SudoPasswordModal(), isSudoPasswordCached)
        {
            _service = new SudoPasswordService(this);
            _modal.DataContext = _service.GetViewModel(targetDisplayName, isSudoPasswordCached);
        }
        
        public override void OpenModal(out CredentialsResponseModel creds)
        {
            if(_modal == null)
            {
                creds = null;
                return;
            }
            // Focus is moved only when a password is cached. Otherwise the modal keeps its initial
            // focus.
            if (_isPasswordCached)
            {
                _modal.pwdBoxPassword.FocusAndSelectAll();
            }
            base.ShowDialogModal();

            creds = _service.GetCredentialsResponseModel();
        }
        #endregion Constructors
    }
}
