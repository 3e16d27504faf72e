/*
 * An SSH login modal that also exposes the chosen elevation method and the sudo or su credentials
 * entered; only ElevationMethod can be set.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.SyvoVel.LoginCredentials;
using System.Security;

namespace SeltaRio.Common.SshLoginCredentials
{
    public interface ISshLoginCredentialsModal: ILoginCredentialsModal, IModalWindow
    {
        #region Properties
        string ElevationMethod { get; set; }
        SecureString SudoPassword { get; }
        string SuUserName { get; }
        SecureString SuPassword { get; }
        #endregion Properties
    }
}
