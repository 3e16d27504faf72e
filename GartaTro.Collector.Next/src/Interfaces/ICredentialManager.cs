/*
 * Creates and looks up credentials within one SecurityContext, with access to the session and a
 * secrets vault. Lookups accept a username and Guid, or a single string.
 */
using GartaTro.Collector.Next.CredentialManagement;
using System;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICredentialManager
    {
        ICollectorSessionInformation Session { get; }
        ISecretsVault Secrets { get; }

        /// <summary>
        /// The context of the credentials managed by this credential manager
        /// </summary>
        string SecurityContext { get; }

        /// <summary>
        /// Creates a new credential that has been registered with this credential manager
        /// </summary>
        Task<ICredential> MakeCredential(string username, System.Security.SecureString password);

        /// <summary>
        /// The elevation method comes before the protocol here, which is the reverse of
        /// ICredentialGroup.AddRemoteCredential. Both are plain strings, so pass them by name to
        /// avoid swapping them silently.
        /// </summary>
        Task<RemoteCredential> MakeRemoteCredential(string username, System.Security.SecureString password, string sshElevationMethod, string communicationProtocol);

        Task<ICredential> GetCredential(string username, Guid id);
        /// <summary>
        /// Shortcut to get credentials if you know the username or secret id
        /// </summary>
        Task<ICredential> GetCredential(string usernameOrSecretId);
    }
}
