/*
 * Controls a credential modal with two OpenModal overloads, one returning the entered credentials
 * through an out parameter, plus dialog show, close and hide.
 */
using SeltaRio.Models.DataModels;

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
