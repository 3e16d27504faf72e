/*
 * Modal window exposing the entered user name, and the password as a SecureString.
 */
using SeltaRio.Controls.Modals;
using System.Security;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials
{
    public interface ILoginCredentialsModal : IModalWindow
    {
        public string UserName { get; }
        public SecureString Password { get; }
    }
}
