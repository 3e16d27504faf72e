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
        ActiveDirectory,
        /// <summary>
        /// The names the older server flow (V1) uses: Windows (WMI) and vCenter log-ins take the
        /// Windows prompt, SSH hosts the Linux one.
        /// </summary>
        Remote = WindowsModal,
        DomainCreds = WindowsModal,
        EvteToAPI = WindowsModal,
        LocalHostCreds = LinuxModal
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
