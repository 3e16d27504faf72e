/*
 * Service that builds the credentials response from what the modal collected.
 */
using SeltaRio.Models.DataModels;

namespace SeltaRio.Controllers.Modals.Base
{
    public interface ICredentialService
    {
        CredentialsResponseModel GetCredentialsResponseModel();
    }
}
