/*
 * Exposes one parameterless call that yields a CredentialsResponseModel.
 */
using SeltaRio.Models.DataModels;

namespace SeltaRio.Controllers.Modals.Base
{
    public interface ICredentialService
    {
        CredentialsResponseModel GetCredentialsResponseModel();
    }
}
