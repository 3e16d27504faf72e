using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;
using System.Net;
using System.Security;

namespace SeltaRio.Helper
{
    /// <summary>
    /// These are used by many parts of the code base to indicate the source of credential
    /// requests.
    /// </summary>
    public enum CredentialTypes
    {
        None,
        Page,
        WindowsModal,
        LinuxModal,            
        UnityService,
        Automate,
        PreConfig,
        Sudo,
        ActiveDirectory,
    }

    public interface ICredentials
    {
        /// <summary>
        /// passwordIsCached tells the prompt that a password already exists for cachedUsername.
        /// </summary>
        CredentialsResponseModel GetCredentials(
            string targetDisplayName, string cachedUsername, bool passwordIsCached);
    }
}
