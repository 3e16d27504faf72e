/*
 * Active Directory credentials controller. The constructor builds the service around this
 * controller and binds the modal to a view model made from the username and the cached-password
 * flag; OpenModal focuses a field, shows the dialog and returns the service's credentials.
 */
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentailsServices;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class ADCredentialsController : CredentialsControllerBase<ADCredentialsModal, ADCredentialsService>
    {
        public ADCredentialsController(string userName, bool passwordIsCached) : base(new ADCredentialsModal(), passwordIsCached)
        {
            _service = new ADCredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached);
        }

        public override void OpenModal(out CredentialsResponseModel model)
        {
            // With no modal, the out value is null and nothing is shown.
            if (_modal == null)
            {
                model = null;
                return;
            }

            // With a cached password, focus and selection go to the password box; otherwise they
            // go to the username box. This happens before the dialog opens.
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
    }
}
