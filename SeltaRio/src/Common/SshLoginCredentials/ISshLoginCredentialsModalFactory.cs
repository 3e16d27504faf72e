/*
 * Creates SSH login credential modals and keeps the last used user name, password, sudo password
 * and su credentials, so later prompts can be prefilled.
 */
using SeltaRio.Utility.Enums;
using System.Security;

namespace SeltaRio.Common.SshLoginCredentials
{
    public interface ISshLoginCredentialsModalFactory
    {
        #region Fields
        string CachedUsername { get; set; }
        SecureString CachedPassword { get; set; }

        SecureString CachedSudoPassword { get; set; }

        string CachedSuUsername { get; set; }
        SecureString CachedSuPassword { get; set; }

        #endregion Fields

        #region Methods

        /// <summary>
        /// Only the target and user name are required. Omitted elevation and su values are null,
        /// and the SSL state defaults to Passed.
        /// </summary>
        ISshLoginCredentialsModal Get(
            string targetDisplayName,
            string username,
            SecureString cachedPassword = null, 
            string elevationMethod = null, 
            string suUsername = null, 
            SecureString suPassword = null, 
            SslVerificationState sslVerificationState = SslVerificationState.Passed);

        #endregion Methods
    }
}
