/*
 * Shows a modal that asks for Linux credentials and returns what was entered. The constructor
 * builds the view model from the user name, cached-password flag and target display name, and
 * OpenModal blocks on the dialog before reading the response from the service.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.CredentialsModals;
using SeltaRio.Models.DataModels;
using SeltaRio.Services.Modals.CredentialsServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.CredentialsControllers
{
    [ExcludeFromCodeCoverage]
    public class LinuxCredentialsController : CredentialsControllerBase<LinuxCredentialsModal, LinuxCredentialsService>
    {
        public LinuxCredentialsController(string userName, bool passwordIsCached, string targetDisplayName) : base(new LinuxCredentialsModal(), passwordIsCached)
        {
            // The service is created before the next line because that line asks it for the view
            // model.
            _service = new LinuxCredentialsService(this);
            _modal.DataContext = _service.GetViewModel(userName, passwordIsCached, targetDisplayName);
        }

        public override void OpenModal(out CredentialsResponseModel model)
        {
            // With no window there is nothing to show, so the caller receives a null response
            // model.
            if (_modal == null)
            {
                model = null;
                return;
            }
            ShowDialogModal();

            model = _service.GetCredentialsResponseModel();
        }
    }
}
