/*
 * Creates the credentials dialog and holds the last accepted username and password. The remote
 * server dialog writes these after OK and passes them back in as prefills next time.
 */
using SeltaRio.Controls.Modals.CredentialsModals;
using System.Security;

namespace SeltaRio.SyvoVel.LoginCredentials.Impl
{
    public class LoginCredentialsModalFactory : ILoginCredentialsModalFactory
    {
        public string CachedUsername { set; get; }

        public SecureString CachedPassword { set; get; }

        /// <summary>
        /// showSslWarning is passed through so the dialog can flag an untrusted server certificate.
        /// </summary>
        public ILoginCredentialsModal Get(string targetDisplayName, string username, SecureString cachedPassword = null, bool showSslWarning = false)
        {
            var viewModel = new LoginCredentialsViewModel(targetDisplayName, username, cachedPassword, showSslWarning);

            return new CredentialsModal(viewModel);
        }
    }
}
