/*
 * Credentials dialog result: a user name and the password held as a SecureString.
 */
using SeltaRio.Controls.Modals;
using System.Security;

namespace SeltaRio.SyvoVel.LoginCredentials
{
    public interface ILoginCredentialsModal : IModalWindow
    {
        string UserName { get; }
        SecureString Password { get; }
    }
}
