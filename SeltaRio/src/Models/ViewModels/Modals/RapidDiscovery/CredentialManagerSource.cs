/*
 * Which button opened the credential manager: its own button, or the WMI, SSH or VCenter button.
 */
namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    /// <summary>
    /// Is the source of credential manager modal to close differently
    /// </summary>
    public enum CredentialManagerSource
    {
        CredentialManagerButton,
        WmiButton,
        SshButton,
        VCenterButton
    }
}
