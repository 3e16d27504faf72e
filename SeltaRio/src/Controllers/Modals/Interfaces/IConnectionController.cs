/*
 * Extends the connection modal contract with a UsingPrevious flag and a get/set pair for a
 * previously entered CredentialsResponseModel.
 */
using SeltaRio.Models.DataModels;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionController : IConnectionControllerModal
    {
        public bool UsingPrevious { get; set; }

        CredentialsResponseModel GetPreviousCredentials();
        void SetPreviousCredentials(CredentialsResponseModel credentials);
    }
}
