/*
 * Back-end calls for GPU server discovery: check a server's SSL certificate, store SSH
 * credentials, add a server over SSH, load saved settings and clear saved discovery data. Loading
 * takes a CancellationToken, and the two network calls take a token and an IProgress sink for
 * reporting details while they run.
 */
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects.Settings;
using System;
using System.Security;          // .NET standard namespace (for SecureString)
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.GenAI.ServerDiscovery
{
    /// <summary>
    /// Both the login and the su account pass their passwords as SecureString, and elevationMethod
    /// names how the second account is reached. LoadSavedSettings spells out the full namespace
    /// because, inside SeltaRio.GenAI.ServerDiscovery, the short name SavedSettings would
    /// resolve to the sibling SeltaRio.GenAI.SavedSettings namespace before any using
    /// directive is consulted. ClearDiscoveryData takes no token, so it cannot be cancelled through
    /// this contract.
    /// </summary>
    public interface IServerDiscoveryModel
    {
        /// <summary>
        ///  Rely on the library by calling GenAis HTTPS endpoint and verifying the response indicates valid server certificate and chain.
        ///  This determines if we need to show the Ignore SSL Errors toggle.
        /// </summary>
        public Task<SslVerificationState> VerifySslCertificateAsync(string serverAddress, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);

        /// <summary>
        ///  Relies on the SshCredentialsManager.StoreCredential to put the user/pass into compressed space
        /// </summary>
        public void StoreCredentialsContext(string serverAddress, string username, SecureString password, string elevationMethod, string suUsername, SecureString suPassword);

        /// <summary>
        ///  Check SSH version/can we connect to the server at the address -> calls the library with the server 
        /// </summary>
        public Task<Server> AddSshServer(string serverAddress, string username, 
            SecureString password, string elevationMethod, string suUsername, 
            SecureString suPassword, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);

        /// <summary>
        ///  Call into Saved Settings Model to get any previously saved settings
        /// </summary>
        public Task<GartaTro.GenAI.DomainObjects.Settings.SavedSettings> LoadSavedSettings(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        ///  Task to clear saved discovery data (discovery_config.json) when the Reset Saved Settings button is clicked
        /// </summary>
        public Task ClearDiscoveryData();
    }
}
