/*
 * Creates credential dialogs for a named target, optionally with a username, a cached password and
 * an SSL warning, and exposes a cached username and password.
 */
using System.Security;

namespace SeltaRio.SyvoVel.LoginCredentials
{
    public interface ILoginCredentialsModalFactory
    {
        string CachedUsername { get; set; }
        SecureString CachedPassword { get; set; }

        ILoginCredentialsModal Get(
            string targetDisplayName,
            string username,
            SecureString cachedPassword = null,
            bool showSslWarning = false);
    }
}
