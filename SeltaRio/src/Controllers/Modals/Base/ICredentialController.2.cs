/*
 * Controller for a credentials modal; the out overload shows it and returns the entered
 * credentials.
 */
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals;

namespace SeltaRio.Controllers.Modals.Base
{
    public interface ICredentialController
    {
        void OpenModal(out CredentialsResponseModel creds);
        void OpenModal();
        void ShowDialogModal();
        void CloseModal();
        void HideModal();
    }
}
