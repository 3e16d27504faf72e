/*
 * Connection modal controller that can also store and return previous credentials, with a flag
 * that marks when they are in use.
 */
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;
using System.Security;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionController : IConnectionControllerModal
    {
        bool UsingPrevious { get; set; }

        CredentialsResponseModel GetPreviousCredentials();
        void SetPreviousCredentials(CredentialsResponseModel credentials);
    }
}
