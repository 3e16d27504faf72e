/*
 * An enum of credential sources, plus two lookup contracts that each return a
 * CredentialsResponseModel.
 */
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals;

namespace SeltaRio.Helper
{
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
        ActiveDirectory
    }

    public interface ICredentials
    {
        CredentialsResponseModel GetCredentials(string targetDisplayName, string cachedUsername, bool passwordIsCached, bool showSslWarning = false);
    }
    /// <summary>
    /// Same inputs as ICredentials.GetCredentials in a different order, user name first and display
    /// name third, so a call cannot move between the two interfaces without reordering its
    /// arguments.
    /// </summary>
    public interface ICredentialsProvider
    {
        CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false);
    }
}
