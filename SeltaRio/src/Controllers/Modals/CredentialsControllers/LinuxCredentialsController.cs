/*
 * Collects Linux login credentials through a modal. The base receives a new modal and the
 * cached-password flag. The service then builds the bound view model from the user name, that flag
 * and the target display name.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentialsServices;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class LinuxCredentialsController :
        CredentialsControllerBase<LinuxCredentialsModal, LinuxCredentialsService>
    {
        #region Constructors
        public LinuxCredentialsController(string userName, bool passwordIsCached, string targetDisplayName) :
            base(new LinuxCredentialsModal(), passwordIsCached)
        {
            _service = new LinuxCredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached, targetDisplayName);
        }

        public override void OpenModal(out CredentialsResponseModel model)
        {
            if (_modal == null)
            {
                // A null model tells the caller that no dialog was shown.
                model = null;
                return;
            }

            base.ShowDialogModal();

            // Read only after the blocking dialog returns, so the response holds what the user
            // entered.
            model = _service.GetCredentialsResponseModel();
        }
        #endregion Constructors
    }
}
