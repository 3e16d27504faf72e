/*
 * A plain data holder for what the add-credential dialog collects: an account and password, a
 * second su account and password, the protocol, and the elevation method as text.
 */
using System.Windows;
using System.Windows.Forms;

namespace SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.Impl
{
    public class CredentialResult : ICredentialResult
    {
        #region Properties
        public string Username { get; set; }
        public System.Security.SecureString Password { get; set; }
        public string SuUsername { get; set; }
        public System.Security.SecureString SuPassword { get; set; }


        public string CommunicationMethod { get; set; }
        public string SshElevationMethod { get; set; }

        #endregion
    }
}
