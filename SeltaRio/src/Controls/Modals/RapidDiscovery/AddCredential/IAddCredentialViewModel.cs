/*
 * Bindable fields of the add-credential modal: a username with a SecureString password, an SSH
 * elevation method, a second su username and password, and a communication method.
 */
using SeltaRio.Utility.CustomObjects;
using System.ComponentModel;
using System.Security;

namespace SeltaRio.Controls.Modals.RapidDiscovery.AddCredential
{
    public interface IAddCredentialViewModel : IModalViewModel, INotifyPropertyChanged
    {
        string Username { get; set; }
        SecureString Password { get; set; }
        
        NotifyObject<string> SshElevationMethod { get; set; }
        
        string SuUsername { get; set; }
        SecureString SuPassword { get; set; }
        public string CommunicationMethod { get; set; }
    }

    /// <summary>
    /// Result shape with the same values, read-only except CommunicationMethod and
    /// SshElevationMethod; here SshElevationMethod is a plain settable string, not a NotifyObject.
    /// </summary>
    public interface ICredentialResult
    {
        string Username { get; }
        SecureString Password { get; }
        string SuUsername { get; }
        SecureString SuPassword { get; }
        public string CommunicationMethod { get; set; }
        public string SshElevationMethod { get; set; }
    }
}
